/*
 * Loads a two-level notification table from a JSON resource, keyed first by one string and then by
 * another. It rebuilds both levels so that lookups at either level ignore case.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvnoVia
{
    public class NotificationDAO
    {
        public IDictionary<string, IDictionary<string, NotificationDetails>> NotificationConfig { get; private set; }

        public NotificationDAO()
        {
            // The table starts empty but already case-insensitive, so lookups before Parse follow
            // the same rule as lookups after it.
            NotificationConfig = new Dictionary<string, IDictionary<string, NotificationDetails>>(StringComparer.InvariantCultureIgnoreCase);
        }

        public void Parse(string notificationFilePath)
        {
            var jsonTextFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(notificationFilePath);
            
            NotificationConfig = ConvertToCaseInsensitive(
                JsonConvert.DeserializeObject<Dictionary<string, IDictionary<string, NotificationDetails>>>(
                    jsonTextFile.text));
        }
        
        private static IDictionary<string, IDictionary<string, NotificationDetails>> ConvertToCaseInsensitive(
            IDictionary<string, IDictionary<string, NotificationDetails>> input)
        {
            // Each level is rebuilt with a case-insensitive comparer because the dictionaries from
            // the deserializer compare keys case-sensitively.
            IDictionary<string, IDictionary<string, NotificationDetails>> output =new Dictionary<string, IDictionary<string, NotificationDetails>>(StringComparer.InvariantCultureIgnoreCase);

            foreach(var key in input.Keys)
            {
                output[key] = new Dictionary<string, NotificationDetails>(StringComparer.InvariantCultureIgnoreCase);

                foreach (var subKey in input[key].Keys)
                {
                    // Indexer assignment overwrites instead of throwing, so keys that differ only
                    // by case collapse into one. For example, "Calm" followed by "calm" leaves a
                    // single entry holding the value for "calm".
                    output[key][subKey] = input[key][subKey];
                }
            }
            return output;
        }
    }
}

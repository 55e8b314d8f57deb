/*
 * Loads a JSON object that maps emotion names to word arrays from a Resources text asset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvnoVia
{
    /// <summary>
    /// Word lists are keyed by emotion name; lookups ignore case.
    /// </summary>
    public class EmotionsDAO
    {
        public Dictionary<string, string[]> EmotionWords { get; private set; }

        public EmotionsDAO()
        {
            EmotionWords = new Dictionary<string, string[]>(StringComparer.InvariantCultureIgnoreCase);
        }

        public void Parse(string emotionsFilePath)
        {
            var jsonTextFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(emotionsFilePath);
            // The deserialized dictionary is copied into one with a case-insensitive comparer, so
            // keys that differ only by case, such as "Joy" and "joy", make this copy throw. A
            // missing asset leaves jsonTextFile null.
            EmotionWords = new Dictionary<string, string[]>(JsonConvert.DeserializeObject<Dictionary<string, string[]>>(jsonTextFile.text), StringComparer.InvariantCultureIgnoreCase);
        }
    }
}

/*
 * Maps each MessageBottleType to the title and description of its bottle message, read from a JSON
 * resource.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvnoVia
{
    public class MessageBottleDAO
    {
        public Dictionary<MessageBottleType, MessageBottleMessageDAO> Messages { get; private set; }

        public MessageBottleDAO()
        {
            Messages = new Dictionary<MessageBottleType, MessageBottleMessageDAO>();
        }

        public void Parse(string bottlesFilePath)
        {
            var jsonTextFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(bottlesFilePath);
            // Json.NET converts each property name into a MessageBottleType value, and a name that
            // matches no value makes deserialization throw. Parse replaces the dictionary, so code
            // holding the old reference keeps the empty default.
            Messages = JsonConvert.DeserializeObject<Dictionary<MessageBottleType, MessageBottleMessageDAO>>(jsonTextFile.text);
        }

        public class MessageBottleMessageDAO
        {
            public string title = "";
            public string description = "";
        }
    }
}

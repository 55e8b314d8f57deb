using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvnoVia
{
    /// <summary>
    /// Word lists are keyed by emotion name; lookups ignore case only before Parse.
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
            // Deserialization replaces the dictionary with a default case-sensitive one, dropping
            // the comparer set in the constructor.
            EmotionWords = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(jsonTextFile.text);
        }
    }
}

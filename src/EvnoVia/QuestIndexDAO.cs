/*
 * Holds a string list that Parse reads from a JSON array in a Resources text asset; the list is
 * empty until Parse runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace EvnoVia
{
    public class QuestIndexDAO
    {
        public List<string> QuestList
        {
            get;
            private set;
        }

        public QuestIndexDAO()
        {
            this.QuestList = new List<string>();
        }

        public void Parse(string questsFilePath)
        {
            // When no asset is found this returns null, so reading .text throws.
            TextAsset jsonFile = Resources.Load<TextAsset>(questsFilePath);
            QuestList = JsonConvert.DeserializeObject<List<string>>(jsonFile.text);
        }
    }
}

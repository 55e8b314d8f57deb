/*
 * Loads story details keyed by string from a JSON object in a Resources text asset. Parse builds a
 * new dictionary each time rather than filling the old one.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace EvnoVia
{
    public class StoryDAO
    {
        public Dictionary<string, StoryDetails> Stories
        {
            get;
            private set;
        }

        public StoryDAO()
        {
            // The lookup ignores case, before Parse and after it.
            this.Stories = new Dictionary<string, StoryDetails>(StringComparer.InvariantCultureIgnoreCase);
        }

        public void Parse(string storiesFilePath)
        {
            TextAsset jsonFile = Resources.Load<TextAsset>(storiesFilePath);
            // The JSON is read into a default dictionary and then copied under the
            // case-insensitive comparer; keys that differ only in case throw ArgumentException
            // during the copy.
            Stories = new Dictionary<string, StoryDetails>(JsonConvert.DeserializeObject<Dictionary<string, StoryDetails>>(jsonFile.text), StringComparer.InvariantCultureIgnoreCase);
        }

        public class StoryDetails
        {
            public string name;
            public string age;
            public string superpower;
            public string person;
            public string item;
            public string hook;
            public Dictionary<StoryChapter, bool> chapterWarnings = new Dictionary<StoryChapter, bool>();
        }
    }
}

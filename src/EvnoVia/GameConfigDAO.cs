/*
 * Holds the XP settings read from the "xp" object of a JSON config resource. Before Parse runs, Xp
 * has zeroed rewards and an empty level list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace EvnoVia
{
    public class GameConfigDAO
    {
        public XpConfig Xp { get; private set; } 
            
        public GameConfigDAO()
        {
            Xp = new XpConfig();
        }

        public void Parse(string configFilePath)
        {
            var jsonTextFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(configFilePath);
            var gameConfigJson = JObject.Parse(jsonTextFile.text);
            // Only the "xp" member is read. If it is absent, the indexer yields null and ToObject
            // throws. The fields of XpConfig and its structs are matched to JSON properties by
            // name.
            Xp = gameConfigJson["xp"].ToObject<XpConfig>();            
        }

        public class XpConfig
        {
            public PlayerXpReward Rewards;
            public List<XpLevel> Levels = new List<XpLevel>();
        }

        public struct PlayerXpReward
        {
            public int crackRock;
            public int findMessageBottle;
            public int completeQuest;
            public int grabFirefly;
            public int poolExercise;
            public int emotionalCheckIn;
        }

        public struct XpLevel
        {
            public string LevelName;
            public int XpForNextLevel;
        }
    }
}

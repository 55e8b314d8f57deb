/*
 * Provides debug switches that turn on only when the story intro is complete, the story variable
 * $age is "99" and $name matches a code, ignoring case. Most switches are also turned on by the
 * ForceAllCheats code.
 */
using UnityEngine;

namespace EvnoVia {
    public static class Cheats {
        public static bool ForceAllCheats => IsCheatEnabled("bwmax");
        public static bool ForceNearlyGuide => IsCheatEnabled("idthr") || ForceAllCheats;
        public static bool ForceNewDay => IsCheatEnabled("iddqd") || ForceAllCheats;
        public static bool ForceQuest => IsCheatEnabled("idkfa");
        public static bool ForceAllStories => IsCheatEnabled("idstr") || ForceAllCheats;
        public static bool ForceAllCrystals => IsCheatEnabled("idcry") || ForceAllCheats;
        public static bool ForceAllFireflies => IsCheatEnabled("idfir") || ForceAllCheats;
        public static bool ForceAllBottles => IsCheatEnabled("idbot") || ForceAllCheats;
        /// <summary>
        /// ForceTools and ForceMapPins also follow ForceNearlyGuide, so that one code turns on
        /// both. ForceQuest and ForceAllTalkQuests do not follow ForceAllCheats.
        /// </summary>
        public static bool ForceTools => IsCheatEnabled("idtoo") || ForceAllCheats || ForceNearlyGuide;
        public static bool ForceMapPins => IsCheatEnabled("idmap") || ForceAllCheats || ForceNearlyGuide;
        public static bool ForceDebugNotifications => IsCheatEnabled("idnot") || ForceAllCheats;
        public static bool ForceAllTalkQuests => IsCheatEnabled("idqct");
        public static bool ForceAllNoTalkQuests => IsCheatEnabled("idqnt") || ForceAllCheats;

        /// <summary>
        /// $name holds one string, so only one code can match directly at a time. Combined effects
        /// come from the chained properties above.
        /// </summary>
        public static bool IsCheatEnabled(string cheatCode) {
            return (
                StoryManager.DAO.IsIntroComplete &&
                StoryManager.DAO.Variables["$age"] == "99" &&
                StoryManager.DAO.Variables["$name"].Equals(cheatCode, System.StringComparison.InvariantCultureIgnoreCase)
            );
        }
    }
}

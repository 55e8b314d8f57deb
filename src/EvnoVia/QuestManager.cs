using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvnoVia
{
    /// <summary>
    /// Quests of the current path: offered from the mailbox conversation, kept in the quest log
    /// until completed or aborted.
    /// </summary>
    public class QuestManager : MonoBehaviour
    {
        public static PlayerSessionDAO.QuestDAO DAO
        {
            get { return ApplicationManager.Instance.PlayerSessionDAO.Quest; }
        }

        /// <summary>
        /// Path A (the loved one has died) has its own quests; every other path shares the alive
        /// ones. Quests are stored by index into this list.
        /// </summary>
        public static List<string> QuestList
        {
            get { return Path == QuestPath.A ? ApplicationManager.Instance.DeadQuestIndexDAO.QuestList : ApplicationManager.Instance.AliveQuestIndexDAO.QuestList; }
        }

        public QuestPath CurrentQuestPath { get { return Path; } }

        /// <summary>
        /// Not saved, so the check comes round once per run.
        /// </summary>
        public bool ChangeOfCircumstanceChecked { get; private set; }

        /// <summary>
        /// Completed and aborted quests both count; the completed set holds one entry per index.
        /// </summary>
        public static bool AllQuestsComplete()
        {
            return Enumerable.Range(0, QuestList.Count).All(index => DAO.CompletedQuests.Any(quest => quest.QuestIndex == index));
        }

        /// <summary>
        /// Puts the next quest's text in $quest for the lines that follow; empty once the list is
        /// used up.
        /// </summary>
        public void TriggerQuest()
        {
            StoryManager.DAO.Variables["$quest"] = DAO.NextQuest < QuestList.Count ? QuestList[DAO.NextQuest] : "";
        }

        /// <summary>
        /// Accepts the quest that TriggerQuest offered, so it must follow it.
        /// </summary>
        public void AcceptQuest()
        {
            DAO.ActiveQuests.Add(new PlayerSessionDAO.ActiveQuestDAO(DAO.NextQuest));
            ++DAO.NextQuest;
            UpdateQuestCounts();

            Singleton<GameHud>.Instance.QuestLog.Open();
        }

        /// <summary>
        /// Only a quest carried out, not an aborted one, earns XP.
        /// </summary>
        public void CompleteQuest(PlayerSessionDAO.ActiveQuestDAO quest, bool aborted)
        {
            DAO.ActiveQuests.Remove(quest);
            DAO.CompletedQuests.Add(new PlayerSessionDAO.CompletedQuestDAO
            {
                // Set first, so the setters below have a store to save through.
                PlayerSessionStore = ApplicationManager.Instance.PlayerSessionDAO,
                QuestPath = Path,
                QuestIndex = quest.QuestIndex,
                Aborted = aborted,
                PlayerNotes = quest.PlayerNotes
            });
            UpdateQuestCounts();

            if (!aborted)
            {
                Singleton<XpRewardFactory>.Instance.Create(ApplicationManager.Instance.GameConfigDAO.Xp.Rewards.completeQuest, new Vector2(Screen.width * .5f, Screen.height * .5f));
            }
        }

        /// <summary>
        /// GameHud opens the quest log when the conversation ends.
        /// </summary>
        public void CheckChangeOfCircumstance()
        {
            ChangeOfCircumstanceChecked = true;
            Singleton<StoryManager>.Instance.StartConversation("Change of Circumstance");
        }

        /// <summary>
        /// The story variable $questpath; Unknown while it is not set.
        /// </summary>
        private static QuestPath Path
        {
            get
            {
                string path;
                StoryManager.DAO.Variables.TryGetValue("$questpath", out path);
                QuestPath questPath;
                return Enum.TryParse(path, true, out questPath) ? questPath : QuestPath.Unknown;
            }
        }

        private static void UpdateQuestCounts()
        {
            StoryManager.DAO.Variables["$ActiveQuestCount"] = DAO.ActiveQuests.Count.ToString();
            StoryManager.DAO.Variables["$CompletedQuestCount"] = DAO.CompletedQuests.Count.ToString();
        }
    }
}

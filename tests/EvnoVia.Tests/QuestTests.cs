/*
 * Tests for quests, missions and XP on the island. Each test starts from Island(), which loads the
 * island scene, calls Returning, runs the engine briefly and continues the story. The tests drive
 * the game through StoryManager, MissionManager, XpBar and the quest log, and advance simulated
 * time with EngineHost.Run or Step. They then read results back from the DAOs and the HUD. Every
 * test that checks EngineHost.Exceptions expects it to be empty.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EvnoVia.Tests
{
    /// <summary>Quests, missions and XP on the island.</summary>
    public class QuestTests : GameTest
    {
        /// <summary>The island after the intro, once the launch conversation has ended.</summary>
        internal static void Island()
        {
            Scenes.Register();
            Scenes.Island();
            Returning();
            EngineHost.Run(0.2f);
            StoryManager.Instance.Continue();
        }

        /// <summary>A mailbox at (5, 0, -10), the target of mission "Post", which a conversation action activates.</summary>
        internal static MailboxInteraction Mission()
        {
            var go = new GameObject("Mailbox");
            // The object stays inactive while its components are added and wired, so their Unity
            // startup runs only after activation below, once _FlagAnimator and the position are
            // set.
            go.SetActive(false);
            Scenes.Part(go.transform, "SelectionBillboard", true);
            // A trigger sphere, so the player can be detected entering it; the mission test
            // completes the objective by moving the player onto this position.
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.transform.position = new Vector3(5, 0, -10);
            var mailbox = go.AddComponent<MailboxInteraction>();
            mailbox._FlagAnimator = go.AddComponent<Animator>();
            go.SetActive(true);
            MissionManager.Instance._Missions.Add(new MissionManager.Mission { Name = "Post", Objectives = { new MissionObjective { Description = "Check the mail", Target = mailbox } } });
            // "Later" shares the mailbox as its target but is never activated; the mission test
            // checks that it never gets a saved entry.
            MissionManager.Instance._Missions.Add(new MissionManager.Mission { Name = "Later", Objectives = { new MissionObjective { Target = mailbox } } });
            // PerformAction must report the ActivateMission action as handled.
            Assert.True(StoryManager.Instance.PerformAction(new ConversationActionDetails(ConversationAction.ActivateMission, "Post")));
            return mailbox;
        }

        [Fact]
        public void QuestIsAcceptedAtTheMailboxAndCompletedFromTheQuestLog()
        {
            Island();
            var story = StoryManager.Instance;
            var vars = StoryManager.DAO.Variables;
            // The path is set to C so the accepted quest is recorded under QuestPath.C. The quest
            // text comes from the alive list, as it does for an unset path in
            // QuestListFollowsThePathUntilUsedUp.
            vars["$questpath"] = "C";
            string quest = ApplicationManager.Instance.AliveQuestIndexDAO.QuestList[0], line = null;
            // Keeps the last line shown, with variables such as $quest filled in by
            // FormatMasterText.
            story.OnConversationLine += l => line = story.FormatMasterText(l.MasterText);
            story.StartConversation("Mailbox");
            story.Continue();
            Assert.Equal("It says: " + quest, line);
            story.Continue();
            // Response 0 accepts the offered quest; the next Continue ends the conversation.
            story.PlayerResponse(0);
            story.Continue();
            Assert.False(story.IsConversationActive);
            // Accepting the first quest moves NextQuest from 0 to 1 and counts one active quest.
            Assert.Equal(1, QuestManager.DAO.NextQuest);
            Assert.Equal("1", vars["$ActiveQuestCount"]);
            var log = GameHud.Instance.QuestLog;
            // 0.6 s gives the quest log's show animation time to finish.
            EngineHost.Run(0.6f);
            Assert.Equal(AnimatedPanelState.Shown, log.AnimationState);
            // The first button in the list is the entry for the accepted quest. It has to be
            // selected before Complete is pressed.
            var item = log._QuestList.GetComponentInChildren<Button>();
            Assert.Equal(quest, item.GetComponentInChildren<Text>().text);
            item.onClick.Invoke();
            log._CompleteButton.onClick.Invoke();
            var done = QuestManager.DAO.CompletedQuests.Single();
            // The quest finished as completed, not aborted, at index 0 on path C.
            Assert.Equal((QuestPath.C, 0, false), (done.QuestPath, done.QuestIndex, done.Aborted));
            Assert.Empty(QuestManager.DAO.ActiveQuests);
            Assert.Equal("1", vars["$CompletedQuestCount"]);
            // After 2 s, the XP from completing has raised the level from its starting 0 to 1.
            EngineHost.Run(2);
            Assert.Equal(1, ApplicationManager.Instance.PlayerSessionDAO.Player.Level);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void MissionIsCompletedWhenThePlayerReachesItsObjective()
        {
            Island();
            var mailbox = Mission();
            var missions = StoryManager.DAO.Missions;
            Assert.Equal(MissionPhase.First, missions["Post"].Phase);
            // Placing the player on the mailbox and stepping one frame lets the trigger complete
            // the objective.
            CharacterLookup.Instance.Player.transform.position = mailbox.transform.position;
            EngineHost.Step();
            Assert.Equal(MissionPhase.Completed, missions["Post"].Phase);
            Assert.False(missions.ContainsKey("Later"));
            // Completing the mission starts the "Mailbox" conversation.
            Assert.Equal("Mailbox", StoryManager.Instance.LastConversationStarted);
            // Activating a completed mission again leaves its phase at Completed.
            MissionManager.Instance.ActivateMission("Post");
            Assert.Equal(MissionPhase.Completed, missions["Post"].Phase);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void XpRewardFliesToTheBarAndLevelsUp()
        {
            Island();
            var player = ApplicationManager.Instance.PlayerSessionDAO.Player;
            bool resumed = false;
            // Local coroutine that sets resumed only once WaitForXpReward lets it continue.
            IEnumerator Wait() { yield return new WaitForXpReward(); resumed = true; }
            // A 150 XP reward appears at screen point (540, 960) and flies to the bar.
            XpRewardFactory.Instance.Create(150, new Vector2(540, 960));
            XpBar.Instance.StartCoroutine(Wait());
            // After 0.5 s the reward is still in flight: no XP yet, and the coroutine is still
            // waiting.
            EngineHost.Run(0.5f);
            Assert.Equal((0, 0, false), (player.Level, player.Xp, resumed));
            // By 2 s the reward has landed. 150 XP at level 0 spends 100 on the level-up and
            // leaves 50 at level 1.
            EngineHost.Run(1.5f);
            Assert.Equal((1, 50, true), (player.Level, player.Xp, resumed));
            // The particle system ends at the bar's anchored position.
            Assert.Equal(XpBar.Instance.GetComponent<RectTransform>().anchoredPosition, XpRewardFactory.Instance._particleSystem.GetComponent<RectTransform>().anchoredPosition);
            Assert.Equal("Explorer", XpBar.Instance._LevelText.text);
            // The fill is Xp over the current level's XpForNextLevel: 50 / 250.
            Assert.Equal(50f / 250, XpBar.Instance._FillImage.fillAmount);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>An unset path draws from the alive list, path A from the dead list; a used-up list leaves $quest empty and the mailbox offers nothing.</summary>
        [Fact]
        public void QuestListFollowsThePathUntilUsedUp()
        {
            Island();
            var quests = StoryManager.Instance.Quests;
            var vars = StoryManager.DAO.Variables;
            // No path is set yet, so TriggerQuest reads the alive list.
            Assert.Equal(QuestPath.Unknown, quests.CurrentQuestPath);
            quests.TriggerQuest();
            Assert.Equal(ApplicationManager.Instance.AliveQuestIndexDAO.QuestList[0], vars["$quest"]);
            vars["$questpath"] = "A";
            quests.TriggerQuest();
            Assert.Equal(ApplicationManager.Instance.DeadQuestIndexDAO.QuestList[0], vars["$quest"]);
            // With NextQuest at 3, the mailbox conversation finds no quest. $quest is left empty,
            // the talk ends and no quest becomes active.
            QuestManager.DAO.NextQuest = 3;
            StoryManager.Instance.StartConversation("Mailbox");
            StoryManager.Instance.Continue();
            Assert.Equal("", vars["$quest"]);
            StoryManager.Instance.Continue();
            Assert.False(StoryManager.Instance.IsConversationActive);
            Assert.Empty(QuestManager.DAO.ActiveQuests);
        }

        /// <summary>Each level reached spends its XpForNextLevel, several at once, and the last level keeps what is left.</summary>
        [Fact]
        public void LevelUpCarriesTheRemainder()
        {
            Island();
            var player = ApplicationManager.Instance.PlayerSessionDAO.Player;
            // 370 XP from level 0 spends 100 to reach level 1, then 250 to reach level 2, leaving
            // 20 of the 500 level 2 needs.
            XpBar.Instance.AddXP(370);
            Assert.Equal((2, 20), (player.Level, player.Xp));
            Assert.Equal(("Friend", 20f / 500), (XpBar.Instance._LevelText.text, XpBar.Instance._FillImage.fillAmount));
            // 20 + 5000 = 5020. Spending 500 reaches level 3 with 4520, and spending 1000 reaches
            // level 4 with 3520, which stays as Xp at that level.
            XpBar.Instance.AddXP(5000);
            Assert.Equal((4, 3520, "Guide"), (player.Level, player.Xp, XpBar.Instance._LevelText.text));
        }
    }
}

/*
 * Tests that player data persists and loads. Saved decrypts player.dat at
 * PlayerSessionDAO.DataPath with the AES helper and checks that it contains a JSON fragment.
 * Because the file is read right after each change, a pass shows the change was written at once.
 * The tests relaunch through LaunchTests.Launch, delete progress through the settings screen and
 * its yes/no popup, and check the values ApplicationManager loads from its data files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static EvnoVia.PlayerSessionDAO;

namespace EvnoVia.Tests
{
    public class SaveTests : GameTest
    {
        static void Saved(string part) => Assert.Contains(part, Utils.AesCryptoUtils.DecryptStringFromBytes_Aes(File.ReadAllBytes(PlayerSessionDAO.DataPath)));

        /// <summary>A first launch writes an encrypted player.dat; every change through the DAOs is written and comes back on the next launch.</summary>
        [Fact]
        public void SaveWrittenOnChangeAndLoaded()
        {
            LaunchTests.Launch();
            // The key is absent from the raw bytes, so the file is not stored as plain text.
            Assert.DoesNotContain("isFirstGame", File.ReadAllText(PlayerSessionDAO.DataPath));
            Saved("\"isFirstGame\":false");
            var story = StoryManager.DAO;
            story.Variables["$name"] = "Sam";
            Saved("\"$name\":\"Sam\"");
            // GetOrCreateMissionDAO adds a mission entry that did not exist yet.
            story.GetOrCreateMissionDAO("Fireflies").CompletedObjectives.Add(2);
            Saved("\"completedObjectives\":[2]");
            story.PlayedStoryChapters.Add(new PlayedStoryAudioFileDAO("Tom", StoryChapter.TheChallenge));
            // StoryChapter.TheChallenge is written as 2.
            Saved("\"story\":\"Tom\",\"chapter\":2");

            // A second launch reads the file back.
            LaunchTests.Launch();
            story = StoryManager.DAO;
            // "$NAME" and "fireflies" find the entries saved as "$name" and "Fireflies", so these
            // lookups ignore case.
            Assert.Equal("Sam", story.Variables["$NAME"]);
            Assert.Contains(new PlayedStoryAudioFileDAO("Tom", StoryChapter.TheChallenge), story.PlayedStoryChapters);
            var mission = story.Missions["fireflies"];
            Assert.Contains(2, mission.CompletedObjectives);
            // A change to a loaded mission is written too; MissionPhase.First is stored as 1.
            mission.Phase = MissionPhase.First;
            Saved("\"phase\":1");
        }

        /// <summary>Settings' delete progress asks first; yes cancels the notifications, clears prefs and save, and the game goes on from a fresh save.</summary>
        [Fact]
        public void DeleteProgress()
        {
            LaunchTests.Launch();
            Returning();
            // A pref and a scheduled notification are set up, so their clearing can be checked.
            PlayerPrefs.SetInt("showIntro", 0);
            EngineHost.SetRemoteSettings(new Dictionary<string, object> { ["EnableNotifications"] = true });
            NotificationManager.Instance.SetIntroNotification();
            var settings = GameHud.Instance._splashScreen._settingsScreen;
            var popup = YesNoPopup.Instance;
            settings.DeleteProgress();
            Assert.True(popup._Canvas.activeSelf);
            // Answering No keeps the save and the scheduled notification.
            popup.No();
            Saved("\"isIntroComplete\":true");
            Assert.NotEmpty(UTNotifications.Manager.Instance.Scheduled);

            settings.DeleteProgress();
            // Answering Yes shows the confirmation, cancels notifications, deletes prefs and
            // resets the player to a first game with no variables.
            popup.Yes();
            Assert.True(settings._ConfirmationScreen.activeSelf);
            Assert.Empty(UTNotifications.Manager.Instance.Scheduled);
            Assert.False(PlayerPrefs.HasKey("showIntro"));
            Assert.True(ApplicationManager.Instance.PlayerSessionDAO.Player.IsFirstGame);
            Assert.Empty(StoryManager.DAO.Variables);
            // A change after deletion is written to a fresh save with isIntroComplete false.
            StoryManager.DAO.Variables["$name"] = "Alex";
            Saved("\"isIntroComplete\":false");
            Saved("Alex");
            EngineHost.Run(0.5f);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>ApplicationManager loads each data file of src/Resources.</summary>
        [Fact]
        public void DataFilesLoad()
        {
            // Only ApplicationManager is created, so these values come from its own loading.
            Scenes.Root<ApplicationManager>("ApplicationManager");
            Scenes.Activate();
            var app = ApplicationManager.Instance;
            Assert.Equal(50, app.GameConfigDAO.Xp.Rewards.crackRock);
            Assert.Equal(1000, app.GameConfigDAO.Xp.Levels[3].XpForNextLevel);
            Assert.Equal(5, app.GameConfigDAO.Xp.Levels.Count);
            Assert.Equal(3, app.AliveQuestIndexDAO.QuestList.Count);
            Assert.StartsWith("Write a short letter", app.DeadQuestIndexDAO.QuestList[0]);
            // Messages holds exactly one entry per MessageBottleType value.
            Assert.Equal(Enum.GetValues<MessageBottleType>(), app.MessageBottleDAO.Messages.Keys.OrderBy(k => k));
            Assert.Contains("[link url=\"https://", app.MessageBottleDAO.Messages[MessageBottleType.LoveAndLoss].description);
            Assert.True(app.StoryDAO.Stories["Tom"].chapterWarnings[StoryChapter.TheChallenge]);
            Assert.Equal("Grandma", app.StoryDAO.Stories["Amira"].person);
            Assert.Equal(new[] { "Happy", "Sad", "Angry", "Worried" }, app.EmotionsDAO.EmotionWords.Keys);
            // Each emotion has six words.
            Assert.All(app.EmotionsDAO.EmotionWords.Values, words => Assert.Equal(6, words.Length));
            Assert.Equal("The island is waiting", app.NotificationDAO.NotificationConfig["GUIDE"]["Intro"].Title);
        }
    }
}

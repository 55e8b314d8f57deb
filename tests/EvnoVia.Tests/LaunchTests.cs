/*
 * Simulates repeated cold starts of the island scene, with or without a tapped notification. Each
 * start is checked for the analytics event it sends and the first conversation StoryManager opens.
 * Launch resets the engine host and the notification Manager but keeps the save, so state set
 * between launches carries into the next start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UTNotifications;
using Xunit;

namespace EvnoVia.Tests
{
    public class LaunchTests : GameTest
    {
        /// <summary>A fresh start of the app on the island (the save folder stays), launched from a tapped notification or not.</summary>
        internal static void Launch(ReceivedNotification tapped = null)
        {
            // TappedNotification is set only after both resets, so the scene loaded next sees it.
            EngineHost.Reset();
            Manager.Reset();
            Manager.Instance.TappedNotification = tapped;
            Scenes.Register();
            SceneManager.LoadScene("island");
            EngineHost.Run(0.2f);
        }

        /// <summary>
        /// A null code leaves userData null. This broken notification still counts as a tap and
        /// falls back to the default conversation.
        /// </summary>
        static ReceivedNotification Tapped(string code) => new ReceivedNotification { notificationProfile = "guide", userData = code == null ? null : new Dictionary<string, string> { ["code"] = code } };

        /// <summary>"Play" then "Play - again"; the first conversation: tapped notification (even a broken one) before a due check-in before the default.</summary>
        [Fact]
        public void LaunchAnalyticsAndFirstConversation()
        {
            Launch();
            Assert.Equal("Play", EngineHost.AnalyticsEvents[0].name);

            Returning();
            Launch(Tapped("intro"));
            Assert.Equal(true, EngineHost.AnalyticsEvents.Single(e => e.name == "Play - again").data["WasLaunchedFromNotification"]);
            Assert.Equal("Notification Clicked: Guide-Intro", StoryManager.Instance.LastConversationStarted);

            // An active quest plus a check-in dated yesterday makes the emotional check-in due.
            // The broken tap still takes precedence, and the plain launch after it gets the
            // check-in.
            QuestManager.DAO.ActiveQuests.Add(new PlayerSessionDAO.ActiveQuestDAO(0));
            EmotionalCheckIn.DAO.LastCheckIn = DateTime.Now.AddDays(-1);
            Launch(Tapped(null));
            Assert.Equal("No Notification: Default", StoryManager.Instance.LastConversationStarted);
            Launch();
            Assert.Equal("Emotional Check-in", StoryManager.Instance.LastConversationStarted);
            Assert.Equal("1", StoryManager.DAO.Variables["$EmotionalCheckinForNewDay"]);

            // The previous launch recorded the check-in, so it is not due again and the default
            // conversation returns.
            Launch();
            Assert.Equal("No Notification: Default", StoryManager.Instance.LastConversationStarted);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

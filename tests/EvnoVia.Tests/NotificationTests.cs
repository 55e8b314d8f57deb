/*
 * Checks how remote settings and conversation actions drive local notification scheduling after a
 * launch. Remote sets EnableNotifications and the first delay for each profile. Act runs a
 * conversation action through StoryManager as a script would. Manager.Instance.Scheduled is read
 * directly to see what is currently scheduled.
 */
using System.Collections.Generic;
using UnityEngine;
using UTNotifications;
using Xunit;

namespace EvnoVia.Tests
{
    public class NotificationTests : GameTest
    {
        static void Remote(bool enabled, int firstSeconds = 60) => EngineHost.SetRemoteSettings(new Dictionary<string, object>
        {
            ["EnableNotifications"] = enabled, ["NotificationFirstSeconds-default"] = 5, ["NotificationFirstSeconds-guide"] = firstSeconds
        });

        static void Act(ConversationAction action, string operand = "") => StoryManager.Instance.PerformAction(new ConversationActionDetails(action, operand));

        /// <summary>Remote settings gate the notifications; the intro notification is scheduled once; cancel by code, by profile and all.</summary>
        [Fact]
        public void NotificationsScheduledAndCancelled()
        {
            LaunchTests.Launch();
            var scheduled = Manager.Instance.Scheduled;
            Assert.Empty(scheduled);
            Assert.False(Manager.Instance.NotificationsEnabled());

            Remote(true);
            Assert.True(Manager.Instance.NotificationsEnabled());
            // Enabling schedules the intro with the guide profile's 60 s first delay and a daily
            // repeat of 86400 s.
            var intro = scheduled[1];
            Assert.Equal((60, 86400, "The island is waiting", "guide", "intro"), (intro.FirstSeconds, intro.IntervalSeconds, intro.Title, intro.Profile, intro.UserData["code"]));
            // Raising the guide delay to 120 does not reschedule the intro, which was set once, so
            // it keeps 60.
            Remote(true, 120);
            Assert.Equal(60, scheduled[1].FirstSeconds);

            // Operands are a profile and a code. "other" matches nothing, while matching ignores
            // case, so "GUIDE Intro" cancels the intro and clears the saved record as well.
            Act(ConversationAction.CancelNotification, "guide other");
            Assert.NotEmpty(scheduled);
            Act(ConversationAction.CancelNotification, "GUIDE Intro");
            Assert.Empty(scheduled);
            Assert.Empty(NotificationManager.DAO.CurrentlySet);

            // Setting the intro again picks up the current 120 s delay. A profile-only operand
            // cancels every code under that profile.
            Act(ConversationAction.SetNotification, "guide intro");
            Assert.Equal(120, scheduled[1].FirstSeconds);
            Act(ConversationAction.CancelNotification, "guide");
            Assert.Empty(scheduled);
            NotificationManager.Instance.SetIntroNotification();
            Act(ConversationAction.CancelAllNotifications);
            Assert.Empty(scheduled);

            NotificationManager.Instance.SetIntroNotification();
            // Disabling remotely clears what is scheduled and blocks later sets.
            Remote(false);
            Assert.Empty(scheduled);
            Assert.False(Manager.Instance.NotificationsEnabled());
            Act(ConversationAction.SetNotification, "guide intro");
            Assert.Empty(scheduled);

            // For a returning player, re-enabling notifications schedules no intro.
            Returning();
            Remote(true);
            Assert.Empty(scheduled);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UTNotifications;


namespace EvnoVia
{
    /// <summary>
    /// NotificationManager is the main component that handles setting, cancelling and analytics on notifications.
    /// </summary>
    public class NotificationManager : Singleton<NotificationManager>
    {
        /// <summary>
        /// All notifications are uniquely identified by a Profile/Code combination.
        /// We use a profile for each wholistic 'type' of notification, e.g. Guide, Reminder, etc.
        /// and a Code for individual notifications within that profile, so we can track which ones are the most successful.
        /// </summary>
        const int SecondsInADay = 86400;

        // Config stuff
        const string GuideProfile = "guide";
        // Sent in user data to analytics so we can track which intro notifications are most successful.
        const string IntroNotificationCode = "intro";

        // User data info
        const string UserDataProfile = "profile";
        const string UserDataCode = "code";
        const string UserDataDateTimeSet = "dateTimeSet";

        // Remote settings names
        const string EnableNotificationsName = "EnableNotifications";
        const string DebugEnableNotificationsName = "DebugEnableNotifications";

        const string WaitSecondsSettingNameBase = "NotificationFirstSeconds";
        const string IntervalSecondsSettingNameBase = "NotificationIntervalSeconds";
        const string DebugWaitSecondsSettingNameBase = "DebugNotificationFirstSeconds";
        const string DebugIntervalSecondsSettingNameBase = "DebugNotificationIntervalSeconds";

        public static PlayerSessionDAO.NotificationsDAO DAO { get { return ApplicationManager.Instance.PlayerSessionDAO.Notifications; } }

        ReceivedNotification m_notificationClicked = null;

        public bool WasLaunchedFromNotification { get { return m_notificationClicked != null; } }
        public string LaunchProfile 
        { 
            get 
            { 
                if (m_notificationClicked != null)
                    return m_notificationClicked.notificationProfile;
                else
                    return GuideProfile;
            }
        }

        public string LaunchCode
        {
            get
            {
                // Empty string, never null, when not launched from a notification or the code is
                // missing.
                if (m_notificationClicked == null || m_notificationClicked.userData == null)
                    return "";
                string result;
                if (!m_notificationClicked.userData.TryGetValue(UserDataCode, out result) || string.IsNullOrEmpty(result))
                    return "";
                return result;
            }
        }

        public bool NotificationsAllowed { get { return Manager.Instance?.NotificationsAllowed() ?? false; } }

        public bool NotificationsEnabled { get { return Manager.Instance?.NotificationsEnabled() ?? false; } }

        protected void Awake()
        {
            if (!RegisterSingleton())
                return;

            DontDestroyOnLoad(gameObject);
            // Handlers are attached before Initialize so the initialized and clicked callbacks
            // raised during it are not missed.
            Manager.Instance.OnInitialized += HandleNotificationManagerInitialized;
            Manager.Instance.OnNotificationClicked += HandleNotificationClicked;
            Manager.Instance.Initialize(false);
            RemoteSettings.Updated += HandleRemoteSettings;

        }

        void Start ()
        {
            // Have to do this in Start because we need to wait for the analytics plugin to be initialized
            if (m_notificationClicked != null)
            {
                Dictionary<string,object> eventData = new Dictionary<string, object>() { { "Profile", m_notificationClicked.notificationProfile } };
                Analytics.CustomEvent("Notification clicked", eventData);
            }
        }

        void HandleNotificationClicked(ReceivedNotification notification)
        {
            m_notificationClicked = notification;
        }

        void HandleNotificationManagerInitialized()
        {
            HandleRemoteSettings();
        }

        void HandleRemoteSettings()
        {
            // Runs both on initialization and on every remote settings update, so enabling may
            // reschedule and disabling cancels everything each time.
            bool enabled = IsEnabled();
            Manager.Instance.SetNotificationsEnabled(enabled);
            if (!enabled)
            {
                CancelAllNotifications();
                return;
            }
            // The intro notification is only scheduled while the intro story is incomplete and no
            // guide notification is already recorded, so repeated updates don't reschedule it.
            if (!DAO.CurrentlySet.ContainsKey(GuideProfile) && !StoryManager.DAO.IsIntroComplete)
                SetIntroNotification();
        }

        bool IsEnabled()
        {
            var isEnabled = RemoteSettings.GetBool(EnableNotificationsName, false);
            // The debug flag lets a separate remote key override the normal one; when that key is
            // absent the normal value stands.
            if (Cheats.ForceDebugNotifications)
                isEnabled = RemoteSettings.GetBool(DebugEnableNotificationsName, isEnabled);
            return isEnabled;
        }

        /// <summary>
        /// For notifications that will only be set 'once', ie cancelled when the player plays the first session,
        /// usually accompanied by a call to CancelNotification (e.g. the 'intro' notifications).
        /// It is assumed that they still sometimes want to be set on 'repeat' in response to app life-cycle events without cancelling them
        /// </summary>
        public void SetIntroNotification()
        {
            SetNotification(GuideProfile, IntroNotificationCode);
        }

        public void CancelAllNotifications()
        {
            // Goes through every configured profile; CancelNotification skips any not recorded in
            // CurrentlySet.
            foreach (string notificationProfile in ApplicationManager.Instance.NotificationDAO.NotificationConfig.Keys)
            {
                CancelNotification(notificationProfile);
            }
        }

        internal void CancelNotification(string notificationProfile, string notificationCode)
        {
            string currentNotificationCode;
            if (!DAO.CurrentlySet.TryGetValue(notificationProfile, out currentNotificationCode))
                return;
            // Only cancels when the currently set code matches, ignoring case; a different code
            // under the same profile stays scheduled.
            if (!string.Equals(currentNotificationCode, notificationCode, StringComparison.InvariantCultureIgnoreCase))
                return;
            CancelNotification(notificationProfile);
        }

        /// <summary>
        /// Cancelling an individual notification when the player completes the quest for the day,
        /// which can happen as soon as they open the app before the notification has been received.
        /// </summary>
        public void CancelNotification(string notificationProfile)
        {
            // Removing first makes a second cancel of the same profile a no-op, and a profile
            // never set here is never cancelled with the platform.
            if (!DAO.CurrentlySet.Remove(notificationProfile))
                return;

            IDictionary<string, NotificationDetails> notificationConfig;
            if (!ApplicationManager.Instance.NotificationDAO.NotificationConfig.TryGetValue(notificationProfile, out notificationConfig))
                return;
            // Cancels by the Id of the first configured code, so this assumes every code within a
            // profile shares one notification Id.
            var notificationDetails = notificationConfig.Values.FirstOrDefault();
            if (notificationDetails == null)
                return;
            Debug.Log(string.Format("Cancelling notification {0}", notificationProfile));
            Manager.Instance.CancelNotification(notificationDetails.Id);
        }

        /// <summary>
        /// Looks up the configured details for a profile/code combination.
        /// </summary>
        bool TryGetNotificationDetails(string notificationProfile, string notificationCode, out NotificationDetails notificationDetails)
        {
            notificationDetails = null;
            IDictionary<string, NotificationDetails> notificationConfig;
            return ApplicationManager.Instance.NotificationDAO.NotificationConfig.TryGetValue(notificationProfile, out notificationConfig) &&
                notificationConfig.TryGetValue(notificationCode, out notificationDetails);
        }

        internal void SetNotification(string notificationProfile, string notificationCode)
        {
            if (!IsEnabled())
                return;

            NotificationDetails notificationDetails;
            if (TryGetNotificationDetails(notificationProfile, notificationCode, out notificationDetails))
            {
                var userData = new Dictionary<string, string>
                {
                    { UserDataCode, notificationCode },
                    { UserDataDateTimeSet, DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture) }
                };

                // Wait seconds resolve from the most specific remote key present:
                // "NotificationFirstSeconds-guide-intro" overrides "-guide", which overrides
                // "-default", which falls back to one day (86400).
                var waitSeconds = RemoteSettings.GetInt(string.Format("{0}-default", WaitSecondsSettingNameBase), SecondsInADay);
                waitSeconds = RemoteSettings.GetInt(string.Format("{0}-{1}", WaitSecondsSettingNameBase, notificationProfile), waitSeconds);
                waitSeconds = RemoteSettings.GetInt(string.Format("{0}-{1}-{2}", WaitSecondsSettingNameBase, notificationProfile, notificationCode), waitSeconds);
                // With debug notifications forced, the debug keys replace the normal result
                // entirely, starting again from the one-day fallback rather than from the value
                // resolved above.
                if (Cheats.ForceDebugNotifications)
                {
                    waitSeconds = RemoteSettings.GetInt(string.Format("{0}-default", DebugWaitSecondsSettingNameBase), SecondsInADay);
                    waitSeconds = RemoteSettings.GetInt(string.Format("{0}-{1}", DebugWaitSecondsSettingNameBase, notificationProfile), waitSeconds);
                    waitSeconds = RemoteSettings.GetInt(string.Format("{0}-{1}-{2}", DebugWaitSecondsSettingNameBase, notificationProfile, notificationCode), waitSeconds);
                }

                // Same three-level lookup as the wait time, on the interval keys; the value passed
                // on as the repeat argument is this interval in seconds, not a count of repeats.
                var count = RemoteSettings.GetInt(string.Format("{0}-default", IntervalSecondsSettingNameBase), SecondsInADay);
                count = RemoteSettings.GetInt(string.Format("{0}-{1}", IntervalSecondsSettingNameBase, notificationProfile), count);
                count = RemoteSettings.GetInt(string.Format("{0}-{1}-{2}", IntervalSecondsSettingNameBase, notificationProfile, notificationCode), count);
                if (Cheats.ForceDebugNotifications)
                {
                    count = RemoteSettings.GetInt(string.Format("{0}-default", DebugIntervalSecondsSettingNameBase), SecondsInADay);
                    count = RemoteSettings.GetInt(string.Format("{0}-{1}", DebugIntervalSecondsSettingNameBase, notificationProfile), count);
                    count = RemoteSettings.GetInt(string.Format("{0}-{1}-{2}", DebugIntervalSecondsSettingNameBase, notificationProfile, notificationCode), count);
                }

                // Recorded before scheduling so CancelNotification can find the profile later; one
                // entry per profile, so setting a new code replaces the previous one.
                DAO.CurrentlySet[notificationProfile] = notificationCode;

                // The profile is lowercased here, while LaunchProfile returns the clicked
                // notification's profile as received.
                Manager.Instance.ScheduleNotificationRepeating(waitSeconds, count, notificationDetails.Title, 
                    notificationDetails.Text, notificationDetails.Id, userData, notificationProfile.ToLowerInvariant());
            }
        }
    }
}

// Stand-in for the UTNotifications plugin's notification service (the phone's), written from what src/ calls:
// it keeps and logs the schedule, and reports the notification the host set as tapped when the app starts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public string notificationProfile;
        public IDictionary<string, string> userData;
    }

    public record ScheduledNotification(int FirstSeconds, int IntervalSeconds, string Title, string Text, int Id, IDictionary<string, string> UserData, string Profile);

    public class Manager
    {
        public static Manager Instance { get; private set; } = new Manager();

        /// <summary>Host extra: a fresh service for the next test.</summary>
        public static void Reset()
        {
            Instance = new Manager();
        }

        public event Action OnInitialized;
        public event Action<ReceivedNotification> OnNotificationClicked;

        /// <summary>Host extra: the notification the app is launched from, reported once by Initialize.</summary>
        public ReceivedNotification TappedNotification { get; set; }

        /// <summary>Host extra: whether the user allows notifications on the phone.</summary>
        public bool Allowed { get; set; } = true;

        bool m_Enabled = true;
        readonly Dictionary<int, ScheduledNotification> m_Scheduled = new Dictionary<int, ScheduledNotification>();

        /// <summary>Host extra: the kept schedule by notification id.</summary>
        public IReadOnlyDictionary<int, ScheduledNotification> Scheduled => m_Scheduled;

        public void Initialize(bool willHandleReceivedNotifications)
        {
            OnInitialized?.Invoke();
            var tapped = TappedNotification;
            TappedNotification = null;
            if (tapped != null)
                OnNotificationClicked?.Invoke(tapped);
        }

        public bool NotificationsAllowed()
        {
            return Allowed;
        }

        public bool NotificationsEnabled()
        {
            return m_Enabled;
        }

        public void SetNotificationsEnabled(bool enabled)
        {
            m_Enabled = enabled;
        }

        public void ScheduleNotificationRepeating(int firstSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
        {
            m_Scheduled[id] = new ScheduledNotification(firstSeconds, intervalSeconds, title, text, id, userData, notificationProfile);
            Debug.Log($"Notification {id} ({notificationProfile}) scheduled in {firstSeconds}s, every {intervalSeconds}s: {title}");
        }

        public void CancelNotification(int id)
        {
            if (m_Scheduled.Remove(id))
                Debug.Log($"Notification {id} cancelled");
        }
    }
}

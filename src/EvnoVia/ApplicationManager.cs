/*
 * Loads the game's data sets once at startup, reports a launch analytics event, and then picks the
 * first conversation to start. Awake registers the singleton and then keeps the object across
 * scenes and fills each DAO from its resource path. The properties hand out those same DAO
 * instances. Start runs after every Awake in the scene, so it can read the loaded player session.
 * It then starts a coroutine that waits a frame before choosing a notification conversation, an
 * emotional check-in or the default conversation. Pausing the app saves the player session.
 */
using System.Collections;
using System.Collections.Generic;
using UTNotifications;
using UnityEngine;

namespace EvnoVia
{
    public class ApplicationManager : Singleton<ApplicationManager>
    {

    #region Properties

        /// <summary>
        /// Each property returns the instance created below, and Awake fills that same instance by
        /// calling Parse or Load, so a reference taken before loading still sees the loaded data.
        /// </summary>
        public GameConfigDAO GameConfigDAO => m_gameConfigDAO;
        
        public PlayerSessionDAO PlayerSessionDAO => m_playerSessionDAO;

        public QuestIndexDAO DeadQuestIndexDAO => m_deadQuestIndexDAO;

        public QuestIndexDAO AliveQuestIndexDAO => m_aliveQuestIndexDAO;

        public MessageBottleDAO MessageBottleDAO => m_messageBottleDAO;

        public StoryDAO StoryDAO => m_storyDAO;

        public EmotionsDAO EmotionsDAO => m_emotionsDAO;

        public NotificationDAO NotificationDAO => m_notificationDAO;

    #endregion  // Properties

    #region Fields

        [Header("Parameters")]
        [SerializeField] public string _gameConfigPath = "config";
        [SerializeField] public string _deadQuestsPath = "deadQuests";
        [SerializeField] public string _aliveQuestsPath = "aliveQuests";
        [SerializeField] public string _bottlesPath = "bottles";
        [SerializeField] public string _storiesPath = "stories";
        [SerializeField] public string _emotionsPath = "emotions";
        [SerializeField] public string _notificationsPath = "notifications";
         
        /// <summary>
        /// The DAOs are created at field initialization, so the properties return usable empty
        /// objects even when Awake skips loading.
        /// </summary>
        private GameConfigDAO m_gameConfigDAO = new GameConfigDAO();
        private PlayerSessionDAO m_playerSessionDAO = new PlayerSessionDAO();
        private QuestIndexDAO m_deadQuestIndexDAO = new QuestIndexDAO();
        private QuestIndexDAO m_aliveQuestIndexDAO = new QuestIndexDAO();
        private MessageBottleDAO m_messageBottleDAO = new MessageBottleDAO();
        private StoryDAO m_storyDAO = new StoryDAO();
        private EmotionsDAO m_emotionsDAO = new EmotionsDAO();
        private NotificationDAO m_notificationDAO = new NotificationDAO();

        #endregion


        protected void Awake()
        {
            // When RegisterSingleton returns false, nothing is loaded and the object is not kept
            // across scene loads.
            if (RegisterSingleton())
            {
                DontDestroyOnLoad(gameObject);

                // Load all the game data
                m_gameConfigDAO.Parse(_gameConfigPath);
                // The player session is loaded from saved state rather than parsed from a
                // resource, and Start reads its Player soon after.
                m_playerSessionDAO.Load();
                m_aliveQuestIndexDAO.Parse(_aliveQuestsPath);
                m_deadQuestIndexDAO.Parse(_deadQuestsPath);
                m_messageBottleDAO.Parse(_bottlesPath);
                m_storyDAO.Parse(_storiesPath);
                m_emotionsDAO.Parse(_emotionsPath);
                m_notificationDAO.Parse(_notificationsPath);
            }
        }
        
        private void Start()
        {
            string systemLanguage = Application.systemLanguage.ToString();
            string systemCulture = "Unknown";
            System.Globalization.CultureInfo culture = StringTable.GetSystemCulture();
            if (culture != null)
            {
                systemCulture = culture.EnglishName;
            }

            // The notification values fall back to false when NotificationManager has no instance,
            // because its setup may not have finished when this Start runs.
            var eventData = new Dictionary<string, object>
            {
                { "SystemLanguage", systemLanguage },
                { "SystemCulture", systemCulture },
                { "NotificationsAllowed", Singleton<NotificationManager>.Instance?.NotificationsAllowed ?? false },
                { "NotificationsEnabled", Singleton<NotificationManager>.Instance?.NotificationsEnabled ?? false },
                { "WasLaunchedFromNotification", Singleton<NotificationManager>.Instance?.WasLaunchedFromNotification ?? false }
            };

            string eventName;
            // IsFirstGame is cleared only in memory here and is stored only when Save runs on
            // pause, so a session that ends before Save reports "Play" again on the next launch.
            if (m_playerSessionDAO.Player.IsFirstGame)
            {
                eventName = "Play";
                m_playerSessionDAO.Player.IsFirstGame = false;
            }
            else
            {
                eventName = "Play - again";
            }

            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
            StartCoroutine(CoShouldTriggerCheckin());
        }
        
        private IEnumerator CoShouldTriggerCheckin()
        {
            // Waiting one frame lets the other objects finish their own Start, so the singletons
            // checked below have had a chance to register.
            yield return null;
            if (Singleton<NotificationManager>.Instance == null)
            {
                Debug.LogWarning("NotificationManager not instantiated");
                // The exception ends this coroutine, so no conversation is started.
                throw new System.Exception("NotificationManager not instantiated");
            }

            if (Singleton<EmotionalCheckIn>.Instance == null)
            {
                Debug.LogWarning("EmotionalCheckIn not instantiated");
                throw new System.Exception("EmotionalCheckIn not instantiated");
            }

            if (Singleton<NotificationManager>.Instance == null)
            {
                Debug.LogWarning("NotificationManager not instantiated");
                throw new System.Exception("NotificationManager not instantiated");
            }
        
            // The branch order sets the priority: a notification launch comes before a pending
            // check-in, which comes before the default conversation. If none applies, no
            // conversation starts.
            if (Singleton<NotificationManager>.Instance.WasLaunchedFromNotification)
            {
                string profile = Singleton<NotificationManager>.Instance.LaunchProfile;
                string launchKey = Singleton<NotificationManager>.Instance.LaunchCode;

                if (string.IsNullOrWhiteSpace(profile) || string.IsNullOrWhiteSpace(launchKey))
                {
                    Debug.LogError("LaunchProfile invalid");
                    Singleton<StoryManager>.Instance.StartConversation("No Notification: Default");
                }
                else
                {
                    // The first letter of each part is upper-cased to build the conversation name,
                    // and the whitespace check above guarantees that index 0 exists. For profile
                    // "calm" and launch code "evening", the name is "Notification Clicked:
                    // Calm-Evening".
                    string profileValid = char.ToUpper(profile[0]) + profile.Substring(1);
                    string launchKeyValid = char.ToUpper(launchKey[0]) + launchKey.Substring(1);
                    
                    // The game was launched from a notification 
                    Singleton<StoryManager>.Instance.StartConversation($"Notification Clicked: {profileValid}-{launchKeyValid}");
                }
            }
            else if (Singleton<EmotionalCheckIn>.Instance.RequiresEmotionalCheckIn)
            {
                Singleton<EmotionalCheckIn>.Instance.TriggerCheckinConversation();
            }
            else if (StoryManager.DAO.IsIntroComplete)
            {
                // The game was launched normally (e.g by tapping the app icon)
                // If the intro cutscene is completed, just play the default conversation (i.e when the island first appears) 
                Singleton<StoryManager>.Instance.StartConversation("No Notification: Default");
            }
        }

        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                // Only the player session is written, because the other DAOs are filled from
                // resources in Awake.
                Save();
            }
        }

        private void Save()
        {
            m_playerSessionDAO.Save();
        }
    }
}

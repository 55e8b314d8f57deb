/*
 * Holds the player's persisted progress in seven nested DAOs, which Json.NET serializes together
 * into one file under Application.persistentDataPath, passed through AesCryptoUtils on the way in
 * and out. Load either reads and deserializes that file, or first writes a default session and
 * then reads it. It then adopts the deserialized DAOs, points each one at this session through
 * PlayerSessionStore, and only after that lets Save write. Each scalar DAO setter stores its value
 * and then calls the DAO's Save, and each collection is a persisted wrapper built with its owning
 * DAO. Collection setters refill the existing wrapper rather than replacing it, so the comparer
 * chosen in the constructor stays in force.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using Utils;
using UnityEngine;

namespace EvnoVia {
    /// <summary>
    /// Stores all data about this player, their progress through the game, their
    /// level, their relationship with story.. essentially everything that needs
    /// to persist past a single play session.
    /// 
    /// This class follows an pseudo-dao structure for data persistence
    /// </summary>
    public class PlayerSessionDAO : IPlayerSessionStore {

        /// <summary>
        /// With OptIn, only members marked JsonProperty are read or written, so the private fields
        /// travel only through their properties.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class PlayerDAO : PersistedDao {

            int level;
            int xp;
            LocationType currentLocation;
            /// <summary>
            /// isFirstGame starts true; level, xp and currentLocation start at their type defaults
            /// until a save sets them.
            /// </summary>
            bool isFirstGame = true;

            public PlayerDAO() : base() { }

            /// <summary>
            /// The JSON key, not the C# name, ties this value to existing save files; changing the
            /// key makes old saves load the default here.
            /// </summary>
            [JsonProperty(PropertyName = "isFirstGame")]
            public bool IsFirstGame {
                get => isFirstGame;
                set {
                    isFirstGame = value;
                    // Every scalar setter in these DAOs stores first and then calls Save, so
                    // assigning three properties in a row makes three save requests.
                    Save();
                }
            }

            [JsonProperty(PropertyName = "level")]
            public int Level {
                get => level;
                set {
                    level = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "xp")]
            public int Xp {
                get => xp;
                set {
                    xp = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "currentLocation")]
            public LocationType CurrentLocation {
                get => currentLocation;
                set {
                    currentLocation = value;
                    Save();
                }
            }

        }

        /// <summary>
        /// Phase and completed objective numbers for one mission; StoryDAO keeps these in its
        /// missions dictionary and creates them through GetOrCreateMissionDAO.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class MissionDAO : PersistedDao {

            MissionPhase phase;
            ISet<int> completedObjectives;

            public MissionDAO() : base() {
                // Built once here and handed this DAO, so deserialization and the setter below
                // fill this same instance.
                completedObjectives = new PersistedHashSet<int>(this, EqualityComparer<int>.Default);
            }

            [JsonProperty(PropertyName = "phase")]
            public MissionPhase Phase {
                get => phase;
                set {
                    phase = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "completedObjectives")]
            public ISet<int> CompletedObjectives {
                get => completedObjectives;
                set {
                    // Copies into the existing set instead of replacing it, so the persisted
                    // wrapper survives; a null value throws when the loop enumerates it, and the
                    // setter itself does not call Save.
                    completedObjectives.Clear();
                    foreach (int i in value) {
                        completedObjectives.Add(i);
                    }
                }
            }

        }

        /// <summary>
        /// One played chapter of one story, compared by value, so playedStoryChapters holds each
        /// story and chapter pair at most once.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class PlayedStoryAudioFileDAO : PersistedDao {

            string story;
            StoryChapter chapter;

            public PlayedStoryAudioFileDAO() : base() { }

            /// <summary>
            /// Assigns the fields directly, so constructing one does not call Save.
            /// </summary>
            public PlayedStoryAudioFileDAO(string story, StoryChapter chapter)
                : this() {
                this.story = story;
                this.chapter = chapter;
            }

            [JsonProperty(PropertyName = "story")]
            public string Story {
                get => story;
                set {
                    story = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "chapter")]
            public StoryChapter Chapter {
                get => chapter;
                set {
                    chapter = value;
                    Save();
                }
            }

            public override bool Equals(object obj) {
                // Equal only to another PlayedStoryAudioFileDAO with the same chapter and the same
                // story string; == on strings is case-sensitive, unlike the string sets in
                // StoryDAO.
                return obj is PlayedStoryAudioFileDAO playedClip && story == playedClip.story && chapter == playedClip.chapter;
            }

            public override int GetHashCode() {
                // Adds a fixed constant, the default string hash of story (0 when it is null) and
                // the chapter cast to int; overflow wraps in the default unchecked context, and
                // objects equal under Equals get equal hashes because both use the same two
                // fields.
                return 2017014402 + EqualityComparer<string>.Default.GetHashCode(story) + (int)chapter;
            }

        }

        /// <summary>
        /// Inside PlayerSessionDAO this nested StoryDAO is the one meant by the name, not the
        /// separate EvnoVia.StoryDAO that loads story details.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class StoryDAO : PersistedDao {

            bool isIntroComplete;
            ISet<string> displayedConversations;
            IDictionary<string, string> variables;
            ISet<ItemType> inventory;
            ISet<MessageBottleType> collectedBottles;
            IDictionary<string, MissionDAO> missions;
            ISet<string> unlockedStories;
            ISet<string> favouriteStories;
            ISet<PlayedStoryAudioFileDAO> playedStoryChapters;
            bool warningDisplayed;

            public StoryDAO() : base() {
                // String keys compare with InvariantCultureIgnoreCase, so "Cave" and "cave" are
                // one entry; playedStoryChapters relies on the Equals override of
                // PlayedStoryAudioFileDAO.
                displayedConversations = new PersistedHashSet<string>(this, StringComparer.InvariantCultureIgnoreCase);
                variables = new PersistedDictionary<string, string>(this, StringComparer.InvariantCultureIgnoreCase);
                inventory = new PersistedHashSet<ItemType>(this, EqualityComparer<ItemType>.Default);
                collectedBottles = new PersistedHashSet<MessageBottleType>(this, EqualityComparer<MessageBottleType>.Default);
                missions = new PersistedDictionary<string, MissionDAO>(this, StringComparer.InvariantCultureIgnoreCase);
                unlockedStories = new PersistedHashSet<string>(this, StringComparer.InvariantCultureIgnoreCase);
                favouriteStories = new PersistedHashSet<string>(this, StringComparer.InvariantCultureIgnoreCase);
                playedStoryChapters = new PersistedHashSet<PlayedStoryAudioFileDAO>(this, EqualityComparer<PlayedStoryAudioFileDAO>.Default);
            }

            /// <summary>
            /// Looks the key up without regard to case and, when absent, stores a fresh MissionDAO
            /// under it; asking for "Beach" after "beach" was stored returns the stored one.
            /// </summary>
            public MissionDAO GetOrCreateMissionDAO(string mission) {
                MissionDAO missionDAO;
                if (!missions.TryGetValue(mission, out missionDAO)) {
                    missionDAO = new MissionDAO();
                    missions[mission] = missionDAO;
                }
                return missionDAO;
            }

            /// <summary>
            /// Passes the nested MissionDAO and PlayedStoryAudioFileDAO objects to
            /// SetPlayerSessionStoreSetOnCollection.
            /// </summary>
            protected override void HandlePlayerSessionStoreSet() {
                SetPlayerSessionStoreSetOnCollection(missions.Values);
                SetPlayerSessionStoreSetOnCollection(playedStoryChapters);
            }

            [JsonProperty(PropertyName = "isIntroComplete")]
            public bool IsIntroComplete {
                get => isIntroComplete;
                set {
                    isIntroComplete = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "displayedConversations")]
            public ISet<string> DisplayedConversations {
                get => displayedConversations;
                set {
                    displayedConversations.Clear();
                    foreach (string displayedConversation in value) {
                        displayedConversations.Add(displayedConversation);
                    }
                }
            }

            [JsonProperty(PropertyName = "variables")]
            public IDictionary<string, string> Variables {
                get => variables;
                set {
                    variables.Clear();
                    foreach (var pair in value) {
                        // Uses the indexer, so a later key that matches an earlier one ignoring
                        // case overwrites it rather than throwing.
                        variables[pair.Key] = pair.Value;
                    }
                }
            }

            [JsonProperty(PropertyName = "inventory")]
            public ISet<ItemType> Inventory {
                get => inventory;
                set {
                    inventory.Clear();
                    foreach (ItemType itemType in value) {
                        inventory.Add(itemType);
                    }
                }
            }

            [JsonProperty(PropertyName = "collectedBottles")]
            public ISet<MessageBottleType> CollectedBottles {
                get => collectedBottles;
                set {
                    collectedBottles.Clear();
                    foreach (MessageBottleType collectedBottle in value) {
                        collectedBottles.Add(collectedBottle);
                    }
                }
            }

            [JsonProperty(PropertyName = "missions")]
            public IDictionary<string, MissionDAO> Missions {
                get => missions;
                set {
                    missions.Clear();
                    foreach (var pair in value) {
                        // The given MissionDAO objects are stored as they are, and keys that
                        // differ only in case collapse to the last one.
                        missions[pair.Key] = pair.Value;
                    }
                }
            }

            [JsonProperty(PropertyName = "unlockedStories")]
            public ISet<string> UnlockedStories {
                get => unlockedStories;
                set {
                    unlockedStories.Clear();
                    foreach (string unlockedStory in value) {
                        unlockedStories.Add(unlockedStory);
                    }
                }
            }

            [JsonProperty(PropertyName = "favouriteStories")]
            public ISet<string> FavouriteStories {
                get => favouriteStories;
                set {
                    favouriteStories.Clear();
                    foreach (string favouriteStory in value) {
                        favouriteStories.Add(favouriteStory);
                    }
                }
            }

            [JsonProperty(PropertyName = "playedStoryChapters")]
            public ISet<PlayedStoryAudioFileDAO> PlayedStoryChapters {
                get => playedStoryChapters;
                set {
                    playedStoryChapters.Clear();
                    foreach (PlayedStoryAudioFileDAO playedStoryChapter in value) {
                        playedStoryChapters.Add(playedStoryChapter);
                    }
                }
            }

            [JsonProperty(PropertyName = "warningDisplayed")]
            public bool WarningDisplayed {
                get => warningDisplayed;
                set {
                    warningDisplayed = value;
                    Save();
                }
            }

        }

        /// <summary>
        /// Discovered map pin strings, matched without regard to case.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class MapDAO : PersistedDao {

            ISet<string> discoveredPins;

            public MapDAO() : base() {
                discoveredPins = new PersistedHashSet<string>(this, StringComparer.InvariantCultureIgnoreCase);
            }

            [JsonProperty(PropertyName = "discoveredPins")]
            public ISet<string> DiscoveredPins {
                get => discoveredPins;
                set {
                    discoveredPins.Clear();
                    foreach (string pin in value) {
                        discoveredPins.Add(pin);
                    }
                }
            }

        }

        /// <summary>
        /// Its JSON keys start with capitals, unlike those of PlayerDAO and StoryDAO; existing
        /// saves use these exact spellings.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class PoolDAO : PersistedDao {

            ISet<int> collectedRocks;
            ISet<int> placedCrystals;
            ISet<string> playedClips;
            bool forceAllPlayed;
            /// <summary>
            /// Stays at DateTime.MinValue until first assigned, and the default save written by
            /// Load keeps that value.
            /// </summary>
            DateTime lastXpAward = DateTime.MinValue;
            bool sosCrystalPlaced;

            public PoolDAO() : base() {
                collectedRocks = new PersistedHashSet<int>(this, EqualityComparer<int>.Default);
                placedCrystals = new PersistedHashSet<int>(this, EqualityComparer<int>.Default);
                // Clip strings compare ignoring case, while rocks and crystals are plain int sets.
                playedClips = new PersistedHashSet<string>(this, StringComparer.InvariantCultureIgnoreCase);
            }

            [JsonProperty(PropertyName = "CollectedRocks")]
            public ISet<int> CollectedRocks {
                get => collectedRocks;
                set {
                    collectedRocks.Clear();
                    foreach (int collectedRock in value) {
                        collectedRocks.Add(collectedRock);
                    }
                }
            }

            [JsonProperty(PropertyName = "PlacedCrystals")]
            public ISet<int> PlacedCrystals {
                get => placedCrystals;
                set {
                    placedCrystals.Clear();
                    foreach (int placedCrystal in value) {
                        placedCrystals.Add(placedCrystal);
                    }
                }
            }

            [JsonProperty(PropertyName = "PlayedClips")]
            public ISet<string> PlayedClips {
                get => playedClips;
                set {
                    playedClips.Clear();
                    foreach (string playedClip in value) {
                        playedClips.Add(playedClip);
                    }
                }
            }

            [JsonProperty(PropertyName = "ForceAllPlayed")]
            public bool ForceAllPlayed {
                get => forceAllPlayed;
                set {
                    forceAllPlayed = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "SosCrystalPlaced")]
            public bool SosCrystalPlaced {
                get => sosCrystalPlaced;
                set {
                    sosCrystalPlaced = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "LastXpAward")]
            public DateTime LastXpAward {
                get => lastXpAward;
                set {
                    lastXpAward = value;
                    Save();
                }
            }

        }

        /// <summary>
        /// One quest in progress, identified by its index; its notes travel with it but take no
        /// part in equality.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class ActiveQuestDAO : PersistedDao {

            int questIndex;
            string playerNotes;

            public ActiveQuestDAO() : base() { }

            /// <summary>
            /// Starts notes as an empty string, whereas the parameterless constructor used by
            /// deserialization leaves them null until set.
            /// </summary>
            public ActiveQuestDAO(int questIndex)
                : this() {
                this.questIndex = questIndex;
                this.playerNotes = "";
            }

            [JsonProperty(PropertyName = "QuestIndex")]
            public int QuestIndex {
                get => questIndex;
                set {
                    questIndex = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "PlayerNotes")]
            public string PlayerNotes {
                get => playerNotes;
                set {
                    playerNotes = value;
                    Save();
                }
            }

            public override bool Equals(object obj) {
                // Identity is the index alone: two entries with index 3 and different notes are
                // equal, so a set of them keeps the one added first.
                return obj is ActiveQuestDAO quest && QuestIndex == quest.QuestIndex;
            }

            public override int GetHashCode() {
                // CompletedQuestDAO uses the same formula, but Equals checks the type, so an
                // active and a completed record never match each other.
                return -1792674437 + QuestIndex.GetHashCode();
            }

        }

        /// <summary>
        /// Record of a finished or aborted quest with its path, index, abort flag and notes.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class CompletedQuestDAO : PersistedDao {

            QuestPath questPath;
            int questIndex;
            bool aborted;
            string playerNotes;

            public CompletedQuestDAO() : base() { }

            [JsonProperty(PropertyName = "QuestPath")]
            public QuestPath QuestPath {
                get => questPath;
                set {
                    questPath = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "QuestIndex")]
            public int QuestIndex {
                get => questIndex;
                set {
                    questIndex = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "Aborted")]
            public bool Aborted {
                get => aborted;
                set {
                    aborted = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "PlayerNotes")]
            public string PlayerNotes {
                get => playerNotes;
                set {
                    playerNotes = value;
                    Save();
                }
            }

            public override bool Equals(object obj) {
                // Only QuestIndex decides equality, so two records for index 3 with different
                // QuestPath or Aborted values count as one.
                return obj is CompletedQuestDAO quest && QuestIndex == quest.QuestIndex;
            }

            public override int GetHashCode() {
                return -1792674437 + QuestIndex.GetHashCode();
            }

        }

        /// <summary>
        /// Counter for the next quest plus sets of active and completed quest records.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class QuestDAO : PersistedDao {

            int nextQuest;
            ISet<ActiveQuestDAO> activeQuests;
            ISet<CompletedQuestDAO> completedQuests;

            public QuestDAO() : base() {
                activeQuests = new PersistedHashSet<ActiveQuestDAO>(this, EqualityComparer<ActiveQuestDAO>.Default);
                completedQuests = new PersistedHashSet<CompletedQuestDAO>(this, EqualityComparer<CompletedQuestDAO>.Default);
            }

            /// <summary>
            /// Passes each nested quest DAO in both sets to SetPlayerSessionStoreSetOnCollection.
            /// </summary>
            protected override void HandlePlayerSessionStoreSet() {
                SetPlayerSessionStoreSetOnCollection(completedQuests);
                SetPlayerSessionStoreSetOnCollection(activeQuests);
            }

            [JsonProperty(PropertyName = "nextQuest")]
            public int NextQuest {
                get => nextQuest;
                set {
                    nextQuest = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "activeQuests")]
            public ISet<ActiveQuestDAO> ActiveQuests {
                get => activeQuests;
                set {
                    activeQuests.Clear();
                    foreach (ActiveQuestDAO activeQuest in value) {
                        // An item equal to one already present by QuestIndex leaves the first one
                        // in place.
                        activeQuests.Add(activeQuest);
                    }
                }
            }

            [JsonProperty(PropertyName = "completedQuests")]
            public ISet<CompletedQuestDAO> CompletedQuests {
                get => completedQuests;
                set {
                    completedQuests.Clear();
                    foreach (CompletedQuestDAO completedQuest in value) {
                        completedQuests.Add(completedQuest);
                    }
                }
            }

        }

        [JsonObject(MemberSerialization.OptIn)]
        public class EmotionalCheckInDAO : PersistedDao {

            /// <summary>
            /// Stays at DateTime.MinValue until the first check-in is stored.
            /// </summary>
            DateTime lastCheckIn = DateTime.MinValue;
            ISet<EmotionalCheckInResult> checkInHistory;

            public EmotionalCheckInDAO() : base() {
                // Duplicates are decided by EmotionalCheckInResult's own equality through
                // EqualityComparer.Default.
                checkInHistory = new PersistedHashSet<EmotionalCheckInResult>(this, EqualityComparer<EmotionalCheckInResult>.Default);
            }

            [JsonProperty(PropertyName = "lastCheckIn")]
            public DateTime LastCheckIn {
                get => lastCheckIn;
                set {
                    lastCheckIn = value;
                    Save();
                }
            }

            [JsonProperty(PropertyName = "checkInHistory")]
            public ISet<EmotionalCheckInResult> CheckInHistory {
                get => checkInHistory;
                set {
                    checkInHistory.Clear();
                    foreach (EmotionalCheckInResult checkInResult in value) {
                        checkInHistory.Add(checkInResult);
                    }
                }
            }

        }

        /// <summary>
        /// String map with keys matched ignoring case, saved under the JSON key CurrentlySet.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class NotificationsDAO : PersistedDao {

            IDictionary<string, string> currentlySet;

            public NotificationsDAO() : base() {
                currentlySet = new PersistedDictionary<string, string>(this, StringComparer.InvariantCultureIgnoreCase);
            }

            [JsonProperty(PropertyName = "CurrentlySet")]
            public IDictionary<string, string> CurrentlySet {
                get => currentlySet;
                set {
                    currentlySet.Clear();
                    foreach (var pair in value) {
                        // Keys that differ only in case overwrite each other, and the last one
                        // wins.
                        currentlySet[pair.Key] = pair.Value;
                    }
                }
            }

        }

        /// <summary>
        /// Starts with a slash because it is appended directly to the data folder path.
        /// </summary>
        const string k_playerDataPath = "/player.dat";
        /// <summary>
        /// Recomputed on each access; being static, Json.NET leaves it out of the serialized
        /// session.
        /// </summary>
        public static string DataPath => Application.persistentDataPath + k_playerDataPath;

        /// <summary>
        /// This class has no OptIn attribute, so its public properties are serialized under their
        /// own names; Load copies these seven out of a deserialized session.
        /// </summary>
        public PlayerDAO Player { get; private set; }
        public StoryDAO Story { get; private set; }
        public PoolDAO Pool { get; private set; }
        public QuestDAO Quest { get; private set; }
        public MapDAO Map { get; private set; }
        public EmotionalCheckInDAO EmotionalCheckIn { get; private set; }
        public NotificationsDAO Notifications { get; private set; }

        /// <summary>
        /// False until Load finishes, so Save writes nothing before then.
        /// </summary>
        bool enablePersistance;

        #region DAO Initialization
        /// <summary>
        /// Builds empty DAOs without assigning PlayerSessionStore; SetBackingStore does that after
        /// Load swaps in the loaded ones.
        /// </summary>
        public PlayerSessionDAO() {
            Player = new PlayerDAO();
            Story = new StoryDAO();
            Pool = new PoolDAO();
            Quest = new QuestDAO();
            Map = new MapDAO();
            EmotionalCheckIn = new EmotionalCheckInDAO();
            Notifications = new NotificationsDAO();
        }

        /// <summary>
        /// Points each of the seven DAOs at this session; the loaded DAOs come from a temporary
        /// deserialized session and need this.
        /// </summary>
        private void SetBackingStore() {
            Player.PlayerSessionStore = this;
            Story.PlayerSessionStore = this;
            Pool.PlayerSessionStore = this;
            Quest.PlayerSessionStore = this;
            Map.PlayerSessionStore = this;
            EmotionalCheckIn.PlayerSessionStore = this;
            Notifications.PlayerSessionStore = this;
        }
        #endregion

        public void Load() {
            Debug.Log("Application.persistentDataPath = " + DataPath);
            if (File.Exists(DataPath)) {
                // Load data from disk
                Debug.Log("player.dat exists. Parsing data...");
                // Invalid JSON throws out of Load; the default branch below runs only when the
                // file is absent.
                PlayerSessionDAO playerSessionDao = JsonConvert.DeserializeObject<PlayerSessionDAO>(LoadFromDisk());

                // Replaces the DAOs made in the constructor with the loaded ones; the temporary
                // session is then dropped.
                Player = playerSessionDao.Player;
                Story = playerSessionDao.Story;
                Pool = playerSessionDao.Pool;
                Quest = playerSessionDao.Quest;
                Map = playerSessionDao.Map;
                EmotionalCheckIn = playerSessionDao.EmotionalCheckIn;
                Notifications = playerSessionDao.Notifications;

                // Stores are assigned before Save is enabled, so once writes are live every DAO
                // already points at this session.
                SetBackingStore();
                enablePersistance = true;

            } else {
                // If the player has never played before, write a default save and load it
                Debug.Log("player.dat DOESN'T exist. Creating file from default...");
                // A fresh session serializes every DAO at its defaults, for example isFirstGame
                // true and every set empty.
                string json = JsonConvert.SerializeObject(new PlayerSessionDAO());
                SaveToDisk(json);
                // The recursive call takes the first branch, because SaveToDisk has just created
                // the file; a failed write throws before reaching here.
                Load();
            }
        }

        public void Save() {
            if (enablePersistance) {
                // Serializes the whole session, all seven DAOs, on every call.
                string json = JsonConvert.SerializeObject(this);
                SaveToDisk(json);
            }
        }

        #region Save/Load Helpers
        private string LoadFromDisk() {
            byte[] encryptedData;
            using (FileStream fileStream = new FileStream(DataPath, FileMode.Open)) {
                using (BinaryReader binaryReader = new BinaryReader(fileStream)) {
                    // Reads the whole file as the payload; the length is cast to int for
                    // ReadBytes.
                    encryptedData = binaryReader.ReadBytes((int)fileStream.Length);
                }
            }
            // Returns the string AesCryptoUtils produces from the raw file bytes.
            return AesCryptoUtils.DecryptStringFromBytes_Aes(encryptedData);
        }

        private void SaveToDisk(string json) {
            // Logs the full JSON before it is passed to AesCryptoUtils.
            Debug.Log("player.dat = " + json);

            // FileMode.Create overwrites any existing file, so each save replaces the previous one
            // as a whole.
            using (FileStream fileStream = new FileStream(DataPath, FileMode.Create)) {
                using (BinaryWriter binaryWriter = new BinaryWriter(fileStream)) {
                    // Write(byte[]) writes the bytes with no length prefix, which is why
                    // LoadFromDisk can treat the entire file as the payload.
                    binaryWriter.Write(AesCryptoUtils.EncryptStringToBytes_Aes(json));
                }
            }
        }
        #endregion

    }
}

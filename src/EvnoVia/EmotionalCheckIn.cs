/*
 * Runs a multi-step emotional check-in panel driven by Phase. The steps are Welcome, then word
 * choice by category, then an okayness pick, then a summary. Each NextPhase call moves one step
 * and sets up that step's UI. The shared _Result collects the chosen words and the okayness value.
 * On finishing, _Result is appended to the session history, sent to analytics and rewarded with
 * XP, and a story conversation starts. Story variables and DAO.LastCheckIn decide when a check-in
 * is due, and Hide cancels a run without saving anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace EvnoVia {
    public class EmotionalCheckIn : Singleton<EmotionalCheckIn> {
        public static PlayerSessionDAO.EmotionalCheckInDAO DAO {
            get { return Singleton<ApplicationManager>.Instance.PlayerSessionDAO.EmotionalCheckIn; }
        }

        /// <summary>
        /// True only after the intro. It also needs either a new day with quests, or a first
        /// check-in after any story has been played with quests.
        /// </summary>
        public bool RequiresEmotionalCheckIn {
            get {
                var hasQuests = QuestManager.DAO.ActiveQuests.Any() || QuestManager.DAO.CompletedQuests.Any();
                // A missing key leaves the out string null, which compares unequal to "1" and so
                // reads as false.
                StoryManager.DAO.Variables.TryGetValue("$HasPlayedAnyStory", out var hasPlayedAnyStoryStr);
                StoryManager.DAO.Variables.TryGetValue("$HasSeenEmotionalCheckin", out var seenEmotionalCheckInStr);
                var hasPlayedAnyStory = hasPlayedAnyStoryStr == "1";
                var hasSeenEmotionalCheckIn = seenEmotionalCheckInStr == "1";

                var isTutorialCheckIn = hasPlayedAnyStory && hasQuests && !hasSeenEmotionalCheckIn;
                var isNewDayCheckIn = IsNewDay && hasQuests;
                return StoryManager.DAO.IsIntroComplete && (isNewDayCheckIn || isTutorialCheckIn);
            }
        }

        /// <summary>
        /// Checking the year covers the turn of the year. If the last check-in was on day 365 and
        /// today is day 1 of the next year, 1 &gt; 365 fails but the years differ, so the result is
        /// true. An earlier day in the same year gives false.
        /// </summary>
        public bool IsNewDay => Cheats.ForceNewDay || DateTime.Now.DayOfYear > DAO.LastCheckIn.DayOfYear || DateTime.Now.Year != DAO.LastCheckIn.Year;

        [SerializeField]
        public List<Category> _Categories;

        [SerializeField]
        public AnimatedPanel _MainPanel;

        [SerializeField]
        public Image _Background;

        [SerializeField]
        public float _WelcomeFadeTime = 0.5f;

        [SerializeField]
        public CanvasGroup _WelcomePanel;

        [SerializeField]
        public Transform _WordToggles;

        [SerializeField]
        public GameObject _WordsHint;

        [SerializeField]
        public GameObject _OkaynessPanel;

        [SerializeField]
        public Transform _OkaynessToggles;

        [SerializeField]
        public GameObject _SummaryPanel;

        [SerializeField]
        public Graphic _SummaryImage;

        [SerializeField]
        public Button _CancelButton;

        [SerializeField]
        public Button _ContinueButton;

        [SerializeField]
        public Button _FinishButton;

        [SerializeField]
        public RectTransform _XpAwardElement;

        [SerializeField]
        public float _BackgroundFadeTime = 1;

        /// <summary>
        /// Taken in Start from the okayness toggle that is on at startup; if several are on, the
        /// last one wins. InitOkayness resets the choice to this toggle.
        /// </summary>
        private Toggle _DefaultOkaynessToggle;
        /// <summary>
        /// Holds the _Categories index of the word most recently switched on, or -1 for none.
        /// InitOkayness keeps that category's background.
        /// </summary>
        private int _MostRecentCategory = -1;
        /// <summary>
        /// Replaced with a new result at the start of each run. It is stored only when the Summary
        /// step completes.
        /// </summary>
        private EmotionalCheckInResult _Result;
        public EmotionalCheckInPhase Phase { get; private set; }

        /// <summary>
        /// The new-day flag is written before LastCheckIn is updated. Once LastCheckIn is set to
        /// now, IsNewDay would read false unless the cheat is on.
        /// </summary>
        public void TriggerCheckinConversation() {
            if (IsNewDay) {
                StoryManager.DAO.Variables["$EmotionalCheckinForNewDay"] = "1";
            } else {
                StoryManager.DAO.Variables["$EmotionalCheckinForNewDay"] = "0";
            }
            DAO.LastCheckIn = DateTime.Now;
            StoryManager.DAO.Variables["$HasSeenEmotionalCheckin"] = "1";
            Singleton<StoryManager>.Instance.StartConversation("Emotional Check-in");
        }

        /// <summary>
        /// Calls made while a run is in progress are ignored.
        /// </summary>
        public void Show() {
            if (Phase == EmotionalCheckInPhase.NotStarted) {
                NextPhase();
            }
        }

        /// <summary>
        /// Cancels the run: _Result is dropped without being saved and no XP is awarded.
        /// </summary>
        public void Hide() {
            if (Phase != EmotionalCheckInPhase.NotStarted) {
                Phase = EmotionalCheckInPhase.NotStarted;
                _MainPanel.Hide(true);
                Singleton<StoryManager>.Instance.StartConversation("Emotional Check-in Stopped");
            }
        }

        public void NextPhase() {
            switch (Phase) {
                case EmotionalCheckInPhase.NotStarted: {
                        Phase = EmotionalCheckInPhase.Welcome;
                        _Result = new EmotionalCheckInResult();
                        _MainPanel.gameObject.SetActive(true);
                        _MainPanel.Show();
                        _WordToggles.gameObject.SetActive(false);
                        _WordsHint.SetActive(false);
                        _OkaynessPanel.SetActive(false);
                        _OkaynessToggles.gameObject.SetActive(false);
                        _SummaryPanel.SetActive(false);
                        // The summary image is hidden instantly here so that InitSummary can fade
                        // it in later.
                        _SummaryImage.CrossFadeAlpha(0, 0, true);
                        _ContinueButton.gameObject.SetActive(false);
                        _CancelButton.gameObject.SetActive(false);
                        _FinishButton.gameObject.SetActive(false);

                        // LastCheckIn is stamped when the run starts, so a cancelled check-in
                        // still counts toward IsNewDay.
                        DAO.LastCheckIn = DateTime.Now;
                        InitWelcome();
                        Messenger.Invoke("OnUiPanelDisplayed");
                        break;
                    }

                case EmotionalCheckInPhase.Welcome: {
                        Phase = EmotionalCheckInPhase.ChooseWords;
                        // The welcome panel stops taking input. Update then fades it out, because
                        // Phase is no longer Welcome.
                        _WelcomePanel.blocksRaycasts = false;
                        _WelcomePanel.interactable = false;
                        _ContinueButton.gameObject.SetActive(true);
                        _CancelButton.gameObject.SetActive(true);
                        InitChooseWords();
                        Messenger.Invoke("OnUiButtonClicked");
                        break;
                    }

                case EmotionalCheckInPhase.ChooseWords: {
                        Phase = EmotionalCheckInPhase.OkaynessSlider;
                        // -1 matches no category index, so every background fades out.
                        SetBackground(-1);
                        _WordToggles.gameObject.SetActive(false);
                        _OkaynessPanel.SetActive(true);
                        _OkaynessToggles.gameObject.SetActive(true);
                        _CancelButton.gameObject.SetActive(false);
                        InitOkayness();
                        Messenger.Invoke("OnUiButtonClicked");
                        break;
                    }

                case EmotionalCheckInPhase.OkaynessSlider: {
                        Phase = EmotionalCheckInPhase.Summary;
                        _OkaynessPanel.SetActive(false);
                        _SummaryPanel.SetActive(true);
                        _ContinueButton.gameObject.SetActive(false);
                        _FinishButton.gameObject.SetActive(true);
                        InitSummary();
                        Messenger.Invoke("OnUiButtonClicked");
                        break;
                    }

                case EmotionalCheckInPhase.Summary: {
                        // Phase is reset first so that Show can start a new run afterwards.
                        Phase = EmotionalCheckInPhase.NotStarted;
                        SaveResults();
                        AwardXp();
                        _MainPanel.Hide(true);
                        StoryManager.DAO.Variables["$RecentEmotionalCheckIn"] = "1";
                        Singleton<StoryManager>.Instance.StartConversation("Emotional Check-in Complete");
                        Messenger.Invoke("OnUiButtonClicked");
                        break;
                    }
            }
        }

        /// <summary>
        /// Has no effect outside the ChooseWords step. It fills the pooled word toggles in order
        /// and hides the spare ones. For example, with 12 toggles and 8 words, toggles 0–7 show
        /// words and toggles 8–11 are hidden. Words beyond the toggle count are not shown.
        /// </summary>
        public void SetWordCategory(int category) {
            if (Phase != EmotionalCheckInPhase.ChooseWords) {
                return;
            }
            SetBackground(category);
            _WordToggles.gameObject.SetActive(true);
            _WordsHint.SetActive(false);

            var wordsForCategory = Singleton<ApplicationManager>.Instance.EmotionsDAO.EmotionWords[_Categories[category].Name];
            for (var i = 0; i < _WordToggles.childCount; i++) {
                var toggle = _WordToggles.GetChild(i).GetComponent<Toggle>();
                if (wordsForCategory.Length > i) {
                    toggle.gameObject.SetActive(true);
                    toggle.GetComponentInChildren<Text>().text = wordsForCategory[i];
                    // Restores the selection from _Result.Words, so a word picked earlier shows as
                    // on when its category is opened again.
                    toggle.isOn = _Result.Words.Contains(wordsForCategory[i]);
                    UpdateWorldToggle(toggle);
                } else {
                    toggle.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Connects the toggle listeners once, for the life of the component.
        /// </summary>
        private void Start() {
            for (var i = 0; i < _WordToggles.childCount; i++) {
                var Toggle = _WordToggles.GetChild(i).GetComponent<Toggle>();
                Toggle.onValueChanged.AddListener((_) => SelectWord(Toggle));
            }
            for (var i = 0; i < _OkaynessToggles.childCount; i++) {
                var Toggle = _OkaynessToggles.GetChild(i).GetComponent<Toggle>();
                // C# shares a single for-loop variable across iterations. This per-iteration copy
                // gives each listener its own index instead of the final value of i.
                var ToggleIndex = i;
                Toggle.onValueChanged.AddListener((_) => UpdateOkayness(ToggleIndex));
                if (Toggle.isOn) {
                    _DefaultOkaynessToggle = Toggle;
                }
            }
            // Reset on every start, so the flag reports only a check-in completed since this
            // component started.
            StoryManager.DAO.Variables["$RecentEmotionalCheckIn"] = "0";
            // MinValue means no check-in was ever recorded. Its year differs from now, so IsNewDay
            // would be true on the very first launch; stamping now prevents that.
            if (DAO.LastCheckIn == DateTime.MinValue) {
                DAO.LastCheckIn = DateTime.Now;
            }
        }

        private void Update() {
            if (Phase != EmotionalCheckInPhase.Welcome && _WelcomePanel.alpha > 0) {
                // Linear fade clamped at 0. For example, with _WelcomeFadeTime 0.5 at 60 fps, each
                // frame subtracts about 0.033, and alpha reaches 0 after about 30 frames.
                _WelcomePanel.alpha = Mathf.Max(0, _WelcomePanel.alpha - (Time.deltaTime / _WelcomeFadeTime));
            }
        }

        private void OnGUI() {
            if (Phase != EmotionalCheckInPhase.NotStarted) {
                // Escape during a run cancels it through Hide and then marks the key as consumed.
                if (EscapeKeyHandler.HandleEscapeKeyDown()) {
                    Hide();
                    EscapeKeyHandler.HandleEscapeKeyDownConsumed();
                }
            }
        }

        /// <summary>
        /// Only the background at index category fades to full alpha, and all others fade to 0.
        /// Passing immediate uses a duration of 0.
        /// </summary>
        private void SetBackground(int category, bool immediate = false) {
            for (var i = 0; i < _Categories.Count; i++) {
                _Categories[i].Background.CrossFadeAlpha(i == category ? 1 : 0, immediate ? 0 : _BackgroundFadeTime, true);
            }
        }

        /// <summary>
        /// Only switching a word on updates _MostRecentCategory. Continue stays disabled until at
        /// least one word is chosen.
        /// </summary>
        private void SelectWord(Toggle toggle) {
            var Label = toggle.GetComponentInChildren<Text>();
            if (toggle.isOn) {
                _Result.Words.Add(Label.text);
                _MostRecentCategory = FindWordCategory(Label.text);
            } else {
                _Result.Words.Remove(Label.text);
            }
            UpdateWorldToggle(toggle);
            _ContinueButton.interactable = _Result.Words.Count > 0;
        }

        private bool IsCategorySelected(string category) {
            // True when any chosen word belongs to the named category.
            return Singleton<ApplicationManager>.Instance.EmotionsDAO.EmotionWords[category].Any(W => _Result.Words.Contains(W));
        }

        /// <summary>
        /// Returns the first category whose list contains the word, so a word listed in two
        /// categories maps to the earlier one. Returns -1 if no category contains it.
        /// </summary>
        private int FindWordCategory(string word) {
            for (int i = 0; i < _Categories.Count; i++) {
                if (Singleton<ApplicationManager>.Instance.EmotionsDAO.EmotionWords[_Categories[i].Name].Contains(word)) {
                    return i;
                }
            }
            return -1;
        }

        private void UpdateWorldToggle(Toggle toggle) {
            // Selected word toggles dim to half alpha.
            toggle.GetComponent<Graphic>().CrossFadeAlpha(toggle.isOn ? 0.5f : 1, 0.5f, true);
        }

        private void InitWelcome() {
            _WelcomePanel.alpha = 1;
            _WelcomePanel.blocksRaycasts = true;
            _WelcomePanel.interactable = true;
            SetBackground(-1, true);
            // Switch-off is allowed on the group of the first category's toggle. This lets the
            // loop below turn every category toggle off.
            _Categories[0].Toggle.group.allowSwitchOff = true;
            foreach (var category in _Categories) {
                category.Toggle.isOn = false;
                category.Toggle.interactable = false;
                category.Icon.CrossFadeAlpha(0, 0, true);
            }
        }

        private void InitChooseWords() {
            // With switch-off disabled, one category stays selected once the user has picked one.
            _Categories[0].Toggle.group.allowSwitchOff = false;
            foreach (var category in _Categories) {
                category.Toggle.interactable = true;
                category.Icon.CrossFadeAlpha(1, 0.5f, true);
            }
            _WordsHint.SetActive(true);
            _ContinueButton.interactable = false;
        }

        private void InitOkayness() {
            SetBackground(_MostRecentCategory);
            _Categories[0].Toggle.group.allowSwitchOff = true;
            foreach (var category in _Categories) {
                category.Toggle.isOn = false;
                category.Toggle.interactable = false;
                // Icons of categories that have chosen words stay visible into the okayness step.
                if (!IsCategorySelected(category.Name)) {
                    category.Icon.CrossFadeAlpha(0, _BackgroundFadeTime, true);
                }
            }
            // Setting the default toggle on may also fire UpdateOkayness through its listener. The
            // loop below then refreshes every toggle and sets _Result.Okayness from the one that
            // is on.
            _DefaultOkaynessToggle.isOn = true;
            for (int i = 0; i < _OkaynessToggles.childCount; i++) {
                UpdateOkayness(i);
            }
        }

        /// <summary>
        /// Maps the selected index to a value from 0 to 1 as index / (count - 1). With 5 toggles,
        /// index 3 gives 3/4 = 0.75, the first toggle gives 0 and the last gives 1. Summary mode
        /// only restyles the toggles: the selected one shows full alpha, the others show 0.2, and
        /// the result is left unchanged.
        /// </summary>
        private void UpdateOkayness(int toggleIndex, bool summaryMode = false) {
            var okaynessToggle = _OkaynessToggles.GetChild(toggleIndex).GetComponent<Toggle>();
            var okaynessImage = okaynessToggle.transform.GetChild(0).GetComponent<Image>();
            if (summaryMode) {
                okaynessToggle.targetGraphic.CrossFadeAlpha(0, _BackgroundFadeTime, true);
                okaynessImage.CrossFadeAlpha(okaynessToggle.isOn ? 1 : 0.2f, _BackgroundFadeTime, true);
            } else {
                okaynessToggle.targetGraphic.CrossFadeAlpha(okaynessToggle.isOn ? 0 : 1, 0.5f, true);
                okaynessImage.CrossFadeAlpha(okaynessToggle.isOn ? 1 : 0, 0.5f, true);
                if (okaynessToggle.isOn) {
                    _Result.Okayness = (float) toggleIndex / (_OkaynessToggles.childCount - 1);
                }
            }
        }

        /// <summary>
        /// Clears the backgrounds and category icons, shows the okayness toggles in summary style,
        /// and fades in the summary image.
        /// </summary>
        private void InitSummary() {
            SetBackground(-1);
            foreach (var category in _Categories) {
                category.Icon.CrossFadeAlpha(0, _BackgroundFadeTime, true);
            }

            for (int i = 0; i < _OkaynessToggles.childCount; i++) {
                UpdateOkayness(i, true);
            }
            _SummaryImage.CrossFadeAlpha(1, _BackgroundFadeTime, true);
        }

        /// <summary>
        /// Appends the result to the persisted history and sends an analytics event. The words are
        /// joined with commas, so two words a and b give "a,b".
        /// </summary>
        private void SaveResults() {
            DAO.CheckInHistory.Add(_Result);
            var customParams = new Dictionary<string, object> {
                { "Words", string.Join(",", _Result.Words.ToArray()) },
                { "Okayness", _Result.Okayness }
            };
            Analytics.CustomEvent("Emotional check-in", customParams);
        }

        private void AwardXp() {
            var corners = new Vector3[4];
            _XpAwardElement.GetWorldCorners(corners);
            // GetWorldCorners fills corners as bottom-left, top-left, top-right and bottom-right.
            // Taking the midpoint of corners 0 and 2 gives the element's centre, where the XP
            // reward is spawned.
            var position = Vector2.Lerp(corners[0], corners[2], 0.5f);
            Singleton<XpRewardFactory>.Instance.Create(Singleton<ApplicationManager>.Instance.GameConfigDAO.Xp.Rewards.emotionalCheckIn, position);
        }

        [Serializable]
        public struct Category {
            public string Name;
            public Toggle Toggle;
            public Graphic Icon;
            public Graphic Background;
        }
    }
}

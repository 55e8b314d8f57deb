/*
 * Runs the in-game HUD: handlers for the backpack tools, hiding and showing of HUD elements,
 * pausing through the splash screen, and a camera that frames the player while a tool is in use.
 * Each tool button starts a coroutine. The coroutine sets a non-Normal mode, plays the tool
 * animation, waits, opens the panel and waits for it to close. Until then the mode makes the other
 * tool buttons return early. Hide and show calls are counted, so overlapping callers nest. The
 * quest log may first wait for a change-of-circumstance conversation to end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

namespace EvnoVia
{
	public class GameHud : Singleton<GameHud>
	{
		/// <summary>
		/// The angle rotates the player's forward direction around Y, the distance is measured
		/// along that direction, and the height is added upward.
		/// </summary>
		[SerializeField] public float _toolCameraAngle = 0f;
		[SerializeField] public float _toolCameraDistance = 5.0f;
		[SerializeField] public float _toolCameraHeight = 2.0f;

		[Header("Internal References")]
		[SerializeField] public MapPanel _mapPanel;
		[SerializeField] public NotebookPanel _notebookPanel;
		[SerializeField] public QuestLogPanel _questLogPanel;
		[SerializeField] public Button _homeButton;
		[SerializeField] public InventoryButton _inventoryButton;
		[SerializeField] public FireflyPanel _fireflyPanel;

		[Header("External References")]
		[SerializeField] public SplashScreen _splashScreen;

		/// <summary>
		/// Set when the quest log button started a change-of-circumstance check, so the end of that
		/// conversation opens the quest log.
		/// </summary>
		bool _changeOfCircumstanceCheckInProgress = false;
		GameHudMode _mode = GameHudMode.Normal;
		/// <summary>
		/// Depth of nested HideHud calls. Elements are hidden on the step from 0 to 1 and shown
		/// again only when ShowHud brings the count back to 0. Example: the tool camera hides (1),
		/// a conversation hides (2), the conversation ends (1), the camera ends (0) and the HUD
		/// reappears.
		/// </summary>
		int _hideCount = 0;

		public NotebookPanel Notebook { get => _notebookPanel; }
		public QuestLogPanel QuestLog { get => _questLogPanel; }

		public void ShowHud()
		{
			--_hideCount;
			if (_hideCount == 0) {
				Singleton<XpBar>.Instance.Show();
				_homeButton.gameObject.SetActive(true);
				_inventoryButton.GetComponent<Button>().enabled = true;
				_inventoryButton.GetComponent<InventoryButton>().SetVisible(true);
			}
		}
		public void HideHud()
		{
			if (_hideCount == 0) {
				// An open or opening backpack is closed through Use first.
				if (_inventoryButton.GetComponent<InventoryButton>().State == InventoryButton.state_type.STATE_OPEN ||
					_inventoryButton.GetComponent<InventoryButton>().State == InventoryButton.state_type.STATE_OPENING)
					_inventoryButton.GetComponent<InventoryButton>().Use();

				Singleton<XpBar>.Instance.Hide();
				_homeButton.gameObject.SetActive(false);
				_inventoryButton.GetComponent<Button>().enabled = false;
				_inventoryButton.GetComponent<InventoryButton>().SetVisible(false);
			}

			++_hideCount;
		}

		public void OnHomeButton_Click()
		{
			// A time scale of 0 pauses the game behind the splash screen, and the island audio
			// volume is set to 0.
			Time.timeScale = 0.0f;

			_splashScreen.Show(false);

			Messenger<float>.Invoke("OnIslandAudioItemVolumeChanged", 0.0f);
			Messenger.Invoke("OnUiButtonClicked");
		}

		public void OnInventoryButton_Click()
		{
			_inventoryButton.GetComponent<InventoryButton>().Use();
		}

		public void OnQuestLogButton_Click()
		{
			if (_mode != GameHudMode.Normal)
				return;

			// Only do the COC check if it's time.
			bool inCoC = StoryManager.Instance.Quests.ChangeOfCircumstanceChecked ||
				StoryManager.Instance.Quests.CurrentQuestPath == QuestPath.A;

			// The quest log opens directly once the check has run or on quest path A. Otherwise
			// the check runs first, and the log opens when its conversation ends.
			if (inCoC) {
				StartCoroutine(CoShowQuestLog());
			} else {
				_changeOfCircumstanceCheckInProgress = true;
				StoryManager.Instance.Quests.CheckChangeOfCircumstance();
			}

			Messenger.Invoke("OnUiButtonClicked");

			var dictionary = new Dictionary<string, object> {
				{ "Interaction Type", "Quest Log" }
			};
			Analytics.CustomEvent("Backpack", dictionary);
		}

		public void OnCandleButton_Click()
		{
			if (_mode != GameHudMode.Normal)
				return;

			StartCoroutine(CoUseCandle());

			Messenger.Invoke("OnUiButtonClicked");

			var dictionary = new Dictionary<string, object> {
				{ "Interaction Type", "Candle" }
			};
			Analytics.CustomEvent("Backpack", dictionary);
		}

		public void OnNotebookButton_Click()
		{
			if (_mode != GameHudMode.Normal)
				return;

			StartCoroutine(CoShowNotebook());

			Messenger.Invoke("OnUiButtonClicked");

			var dictionary = new Dictionary<string, object> {
				{ "Interaction Type", "Notebook" }
			};
			Analytics.CustomEvent("Backpack", dictionary);
		}

		public void OnMapButton_Click()
		{
			if (_mode != GameHudMode.Normal)
				return;

			StartCoroutine(CoShowMap());

			Messenger.Invoke("OnUiButtonClicked");

			var dictionary = new Dictionary<string, object> {
				{ "Interaction Type", "Map" }
			};
			Analytics.CustomEvent("Backpack", dictionary);
		}

		public void OnPlayerConversationStartCb(IEnumerable<ConversationLine> conversation)
		{
			HideHud();
		}

		public void OnPlayerConversationEndCb()
		{
			ShowHud();

			// Go to quest log, if applicable.
			if (_changeOfCircumstanceCheckInProgress &&
				StoryManager.Instance.LastConversationStarted == "Change of Circumstance")
			{
				// Reached only when the quest log button started the check and the conversation
				// that just ended is "Change of Circumstance". The flag is cleared so later
				// conversations don't open the log again.
				_changeOfCircumstanceCheckInProgress = false;
				StartCoroutine(CoShowQuestLog());
			}
		}

		public void OnSplashScreenPlayButtonClicked()
		{
			Time.timeScale = 1.0f;
            // If the "showIntro" key is saved, play resumes with audio restored. Without it, the
            // story and application managers are destroyed and the loading screen is shown with
            // "intro".
            if (PlayerPrefs.HasKey("showIntro"))
            {
                Messenger.Invoke("OnIslandAudioItemVolumeRestored");
                _splashScreen.gameObject.SetActive(false);
            }
            else
            {
                //reset actual game world
                Destroy(StoryManager.Instance.gameObject);
                Destroy(ApplicationManager.Instance.gameObject);
                LoadingScreen.Instance.Show("intro", "");
            }
		}

		void Start()
		{
			Singleton<StoryManager>.Instance.OnConversationStart += OnPlayerConversationStartCb;
			Singleton<StoryManager>.Instance.OnConversationEnd += OnPlayerConversationEndCb;
		}

		void OnEnable()
		{
			Messenger.AddListener(SplashScreen.ON_SPLASH_SCREEN_PLAY_BUTTON_CLICKED, OnSplashScreenPlayButtonClicked);
		}

		void OnDisable()
		{
			Messenger.RemoveListener(SplashScreen.ON_SPLASH_SCREEN_PLAY_BUTTON_CLICKED, OnSplashScreenPlayButtonClicked);
		}

		void BeginToolCamera()
		{
			HideHud();

			// The follow camera saves its transform and is disabled so it doesn't override the
			// placement below; EndToolCamera restores it and enables it again.
			var camera = Camera.main.GetComponent<DungeonCrawlerCamera>();
			camera.SaveTransform();
			camera.enabled = false;

			var charTransform = Singleton<CharacterLookup>.Instance.Player.transform;
			Camera.main.transform.position = charTransform.position + new Vector3(0, _toolCameraHeight, 0);
			// With angle 0, height 2 and distance 5, the camera sits 2 units above and 5 units in
			// front of the player, looking at the camera's follow target.
			Camera.main.transform.position += (Quaternion.Euler(0, _toolCameraAngle, 0) * charTransform.forward).normalized * _toolCameraDistance;
			Camera.main.transform.LookAt(camera.FollowTransform.position);
		}

		void EndToolCamera()
		{
			ShowHud();

			var camera = Camera.main.GetComponent<DungeonCrawlerCamera>();
			camera.RestoreTransform();
			camera.enabled = true;
		}

		IEnumerator CoShowMap()
		{
			var player = Singleton<CharacterLookup>.Instance.Player;
			_mode = GameHudMode.Map;

			player.UseTool(ItemType.Map);
			BeginToolCamera();

			yield return new WaitForSeconds(1.5f);

			_mapPanel.gameObject.SetActive(true);
			// Waits until the panel is neither Showing nor Shown.
			while (_mapPanel.AnimationState == AnimatedPanelState.Showing ||
				   _mapPanel.AnimationState == AnimatedPanelState.Shown)
			{
				yield return null;
			}

			EndToolCamera();

			// A half-second pause after the camera returns, before the player stops using the
			// tool; the quest log and candle go on at once.
			yield return new WaitForSeconds(0.5f);

			Singleton<CharacterLookup>.Instance.Player.StopUsingTool();

			_mode = GameHudMode.Normal;
		}

		IEnumerator CoShowNotebook()
		{
			var player = Singleton<CharacterLookup>.Instance.Player;
			_mode = GameHudMode.Notebook;

			player.UseTool(ItemType.Notebook);
			BeginToolCamera();

			yield return new WaitForSeconds(1.0f);

			_notebookPanel.Open();
			while (_notebookPanel.AnimationState == AnimatedPanelState.Showing ||
				   _notebookPanel.AnimationState == AnimatedPanelState.Shown)
			{
				yield return null;
			}

			EndToolCamera();

			yield return new WaitForSeconds(0.5f);

			Singleton<CharacterLookup>.Instance.Player.StopUsingTool();

			_mode = GameHudMode.Normal;
		}

		IEnumerator CoShowQuestLog()
		{
			var player = Singleton<CharacterLookup>.Instance.Player;
			_mode = GameHudMode.QuestLog;

			player.UseTool(ItemType.QuestLog);
			BeginToolCamera();

			yield return new WaitForSeconds(1.0f);

			_questLogPanel.Open();
			while (_questLogPanel.AnimationState == AnimatedPanelState.Showing ||
				   _questLogPanel.AnimationState == AnimatedPanelState.Shown)
			{
				yield return null;
			}

			EndToolCamera();

			Singleton<CharacterLookup>.Instance.Player.StopUsingTool();

			_mode = GameHudMode.Normal;
		}

		IEnumerator CoUseCandle()
		{
			var player = Singleton<CharacterLookup>.Instance.Player;
			_mode = GameHudMode.Candle;

			player.UseTool(ItemType.Candle);
			BeginToolCamera();

			yield return new WaitForSeconds(1.0f);

			_fireflyPanel.gameObject.SetActive(true);
			// Also waits while any conversation is active, so the tool camera stays in place until
			// the conversation ends.
			while (_fireflyPanel.AnimationState == AnimatedPanelState.Showing ||
				   _fireflyPanel.AnimationState == AnimatedPanelState.Shown ||
				   StoryManager.Instance.IsConversationActive)
			{
				yield return null;
			}

			EndToolCamera();

			Singleton<CharacterLookup>.Instance.Player.StopUsingTool();

			_mode = GameHudMode.Normal;
		}
	}
}

/*
 * Builds the game's scenes and prefabs in code and hands them to EngineHost. Register names the
 * three scene builders and makes every prefab under a "prefabs/" asset path, which the island
 * builder reads back with Resources.Load, so Register has to run before the island loads. Each
 * builder makes its top-level objects with Root, which keeps them inactive in s_Roots. Meanwhile
 * Part and Ui hang children under them, and the builder fills in their serialized fields. Activate
 * then switches the roots on in creation order and empties the list. Object names matter beyond
 * display: Program finds the splash, settings, confirmation and loading objects by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scenes as their scene files hold them: each builder makes the roots inactive, sets the serialized
/// fields, then activates the roots in order (managers first), as a scene load does.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Roots made by Root since the last Activate, in creation order. Activate empties it, so each
    /// scene's roots are switched on once.
    /// </summary>
    static readonly List<GameObject> s_Roots = new List<GameObject>();
    /// <summary>
    /// One clip per name, in this order, becomes the AudioController prefab's clip list.
    /// </summary>
    static readonly string[] s_Sounds = { "sfx_button_click", "sfx_popup_appear", "sfx_backpack_open", "sfx_backpack_close", "0024_objective_achieved_03", "sfx_net", "sfx_rock_break" };

    public static void Register()
    {
        // These names are the ones passed to SceneManager.LoadScene, as Program does with "menu"
        // at start-up.
        EngineHost.RegisterScene("menu", Menu);
        EngineHost.RegisterScene("intro", Intro);
        EngineHost.RegisterScene("island", Island);
        // Prefabs.
        Loading(Prefab<LoadingScreen>("LoadingScreen"));
        // 4410 samples at 44100 Hz on one channel make each clip 0.1 s long.
        Prefab<AudioController>("AudioController")._Clips = s_Sounds.Select(name => AudioClip.Create(name, 4410, 1, 44100, false)).ToArray();
        Prefab<XpReward>("XpReward");
        // With no location, Pin leaves the prefab's _Name null. The map later instantiates its
        // mission pins from this prefab.
        Pin(Prefab<MapPin>("MapPin"));
        Ui<Text>(Prefab<Button>("QuestItem"), "Label");
        var bottle = Prefab<BottleListItem>("BottleListItem");
        bottle.gameObject.AddComponent<Button>().onClick.AddListener(bottle.OnButton_Click);
        bottle._titleText = Ui<Text>(bottle, "Title");
        var link = Prefab<TextLink>("TextLink");
        link._Text = Ui<Text>(link, "Label");
        Prefab<Text>("ContentText");
        Prefab<Image>("ContentImage");
    }

    public static void Menu()
    {
        // C# evaluates the receiver before the right side, so the MenuManager root is listed, and
        // later activated, before the Canvas that holds the splash screens.
        Root<MenuManager>("MenuManager")._splashScreen = SplashScreens(Root<Canvas>("Canvas"));
        Loading(Root<LoadingScreen>("LoadingScreen"));
        Activate();
    }

    public static void Intro()
    {
        Root<BalloonIntroManager>("BalloonIntroManager");
        Activate();
    }

    /// <summary>
    /// The managers are made first, so Activate switches them on before everything else in the
    /// island.
    /// </summary>
    public static void Island()
    {
        Root<ApplicationManager>("ApplicationManager");
        Root<NotificationManager>("NotificationManager");
        Root<StoryManager>("StoryManager");
        Root<MissionManager>("MissionManager");

        // The player: tools in the hand, each tool's animator state shows it on entry and hides it on exit, on "ToolEnd" but for the hammer.
        var player = Root<Player>("Player");
        player.tag = "Player";
        player.gameObject.layer = LayerMask.NameToLayer("Player");
        player._candle = Part(player, "Candle");
        player._hammer = Part(player, "Hammer");
        player._map = Part(player, "Map");
        player._net = Part(player, "Net");
        player._fishingRod = Part(player, "FishingRod");
        player._notebook = Part(player, "Notebook");
        player._questLog = Part(player, "QuestLog");
        // NetTarget alone starts active. The tools made by Part start hidden until an animator
        // state shows them.
        player._netTarget = Part(player, "NetTarget", true).transform;
        // Enum.GetValues yields every ItemType member, and each gets a show and a hide state bound
        // to the animator state named by its ToString, e.g. "Hammer".
        foreach (ItemType tool in Enum.GetValues(typeof(ItemType)))
        {
            EngineHost.BindAnimatorState(player.GetComponent<Animator>(), tool.ToString(), new ShowToolState { _Tool = tool });
            EngineHost.BindAnimatorState(player.GetComponent<Animator>(), tool.ToString(), new HideToolState { _Tool = tool }, tool == ItemType.Hammer ? null : "ToolEnd");
        }

        // The guide lands in front of the player, walks up to it, then home along the track of trigger waypoints.
        var guide = Root<Oracle>("Guide");
        guide._Name = "Guide";
        // The capsule gives the guide a body to meet the OracleWP triggers, and RootMotion moves
        // it while "isWalking" is set.
        guide.gameObject.AddComponent<CapsuleCollider>();
        guide.gameObject.AddComponent<RootMotion>();
        EngineHost.BindAnimatorState(guide.GetComponent<Animator>(), "greeting", new OracleGreetingsState());
        EngineHost.BindAnimatorState(guide.GetComponent<Animator>(), "isWalking", new OracleWalkState());
        var waypoints = Root<OracleWaypointManager>("OracleWaypointManager");
        // Yaw 180 turns forward to -z, so the guide at IntroWP faces back toward the origin, where
        // the player object is made.
        waypoints._introWP = Waypoint(waypoints, "IntroWP", new Vector3(0, 0, 6), 180);
        waypoints._homeWP = Waypoint(waypoints, "HomeWP", new Vector3(8, 0, 14), 180);
        // Only the track points are guide targets. Both lie on x = 8, like HomeWP, at z = 3 and z
        // = 12, so the last is 2 m short of home.
        waypoints._fromLandingZoneToHomeTrack = new[] { Waypoint(waypoints, "TrackWP1", new Vector3(8, 0, 3), 0, true), Waypoint(waypoints, "TrackWP2", new Vector3(8, 0, 12), 0, true) };
        guide._oracleWaypointManager = waypoints;

        var characters = Root<CharacterLookup>("CharacterLookup");
        characters.m_player = player;
        characters.m_guide = guide;

        // The HUD starts before the game, so it sees the conversation that the game starts.
        var hud = Root<GameHud>("GameHud");
        var game = Root<Game>("Game");
        game._oracleIntroAnimation = game.gameObject.AddComponent<OracleIntroAnimation>();
        // This tagged trigger lies 4 m closer to the origin than IntroWP (z = 2 against z = 6), on
        // the same line and heading.
        game._oracleIntroAnimation._walkToPlayerWP = Waypoint(game, "WalkToPlayerWP", new Vector3(0, 0, 2), 180, true);
        // This load finds the prefab only because Register made the prefabs/AudioController asset
        // beforehand.
        game._audioControllerPrefab = Resources.Load<AudioController>("prefabs/AudioController");
        // Yaw 90 faces +x and 270 faces -x, so the exits at x = -20 and x = 20 both face the
        // island's centre. The map pins below reuse them as locations.
        game._caveOutWP = Waypoint(game, "CaveOutWP", new Vector3(-20, 0, 10), 90);
        game._poolOutWP = Waypoint(game, "PoolOutWP", new Vector3(20, 0, -10), 270);

        var camera = Root<Camera>("Main Camera");
        camera.tag = "MainCamera";
        // A 20° rotation about x tilts the view downward.
        camera.transform.rotation = Quaternion.Euler(20, 0, 0);
        player._dungeonCrawlerCamera = camera.gameObject.AddComponent<DungeonCrawlerCamera>();
        player._dungeonCrawlerCamera._transform = player.transform;
        player._dungeonCrawlerCamera._transparentMaterial = new Material { name = "Transparent" };

        // The HUD's screen canvas: backpack and home buttons, XP bar and rewards, tool panels, check-in and the pause screens.
        var canvas = hud.gameObject.AddComponent<Canvas>().gameObject.AddComponent<RectTransform>();
        // The canvas is sized to the screen and centred on it: a 1080 × 1920 screen puts its
        // position at (540, 960).
        canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.position = canvas.sizeDelta / 2;
        hud._homeButton = Ui<Button>(hud, "HomeButton");
        hud._homeButton.onClick.AddListener(hud.OnHomeButton_Click);
        hud._inventoryButton = Ui<InventoryButton>(hud, "InventoryButton");
        // Offsets are from the default centre anchor: the backpack sits 860 below centre, and the
        // XP bar further down sits 860 above.
        hud._inventoryButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(440, -860);
        hud._inventoryButton.gameObject.AddComponent<Image>();
        hud._inventoryButton.gameObject.AddComponent<Animator>();
        hud._inventoryButton.gameObject.AddComponent<Button>().onClick.AddListener(hud.OnInventoryButton_Click);
        // Four item buttons with launch angles 30° apart, from 90° to 180°. Item leaves each one's
        // Button disabled.
        hud._inventoryButton._inventoryItemButtons = new[]
        {
            Item(hud._inventoryButton, ItemType.Map, 90, hud.OnMapButton_Click),
            Item(hud._inventoryButton, ItemType.Notebook, 120, hud.OnNotebookButton_Click),
            Item(hud._inventoryButton, ItemType.QuestLog, 150, hud.OnQuestLogButton_Click),
            Item(hud._inventoryButton, ItemType.Candle, 180, hud.OnCandleButton_Click)
        };

        var map = hud._mapPanel = Panel<MapPanel>(hud, "MapPanel");
        map._Map = Ui<RectTransform>(map, "Map");
        // With _WorldBounds spanning -50..50 in x and z, one world metre is 8 map units.
        // ConvertWorldToMapPosition puts the cave exit at (-20, 10) at x = ((-20+50)/100 - 0.5) ×
        // 800 = -160 and y = ((10+50)/100 - 0.5) × 800 = 80.
        map._Map.sizeDelta = new Vector2(800, 800);
        map._WorldBounds = new Rect(-50, -50, 100, 100);
        map._MissionPinPrefab = Resources.Load<MapPin>("prefabs/MapPin");
        map._PinNameText = Ui<Text>(map, "PinName");
        map._PinDescriptionText = Ui<Text>(map, "PinDescription");
        map._CloseButton = Ui<Button>(map, "CloseButton");
        // Place pins get a location, so Pin gives each its object name, e.g. "Guide's Hut", as
        // _Name. They are children of _Map, where MapPanel.OnEnable looks for pins.
        Pin(Ui<MapPin>(map._Map, "Cave"), "The cave of stories.", game._caveOutWP);
        Pin(Ui<MapPin>(map._Map, "Guide's Hut"), "Where the guide lives.", waypoints._homeWP);
        Pin(Ui<MapPin>(map._Map, "Rockpool"), "The breathing pool.", game._poolOutWP);

        var notebook = hud._notebookPanel = Panel<NotebookPanel>(hud, "NotebookPanel");
        notebook._BackButton = Ui<Button>(notebook, "BackButton");
        notebook._CloseButton = Ui<Button>(notebook, "CloseButton");
        // Both pages start hidden and share the notebook's back and close button objects.
        notebook._ListPage = Ui<BottleListPage>(notebook, "ListPage", false);
        notebook._ListPage._bottleItemGroupNode = Ui<RectTransform>(notebook._ListPage, "Bottles").gameObject;
        notebook._ListPage._bottleItemPrefab = Resources.Load<GameObject>("prefabs/BottleListItem");
        var page = notebook._ContentPage = Ui<BottleContentPage>(notebook, "ContentPage", false);
        page._titleText = Ui<Text>(page, "Title");
        page._scrollRectContentTranform = Ui<RectTransform>(page, "Content");
        page._backButton = notebook._BackButton.gameObject;
        page._closeButton = notebook._CloseButton.gameObject;
        page._contentTextPrefab = Resources.Load<Text>("prefabs/ContentText");
        page._textLinkPrefab = Resources.Load<TextLink>("prefabs/TextLink");
        page._contentImagePrefab = Resources.Load<Image>("prefabs/ContentImage");

        var questLog = hud._questLogPanel = Panel<QuestLogPanel>(hud, "QuestLogPanel");
        questLog._QuestItemPrefab = Resources.Load<Button>("prefabs/QuestItem");
        questLog._QuestList = Ui<RectTransform>(questLog, "Quests");
        questLog._CompleteButton = Ui<Button>(questLog, "CompleteButton");
        questLog._AbortButton = Ui<Button>(questLog, "AbortButton");
        questLog._CloseButton = Ui<Button>(questLog, "CloseButton");

        hud._fireflyPanel = Panel<FireflyPanel>(hud, "FireflyPanel");
        hud._fireflyPanel._CloseButton = Ui<Button>(hud._fireflyPanel, "CloseButton");

        var xpBar = Ui<XpBar>(hud, "XpBar");
        xpBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 860);
        xpBar._Bar = Ui<RectTransform>(xpBar, "Bar").gameObject;
        xpBar._LevelText = Ui<Text>(xpBar._Bar.transform, "LevelText");
        xpBar._FillImage = Ui<Image>(xpBar._Bar.transform, "Fill");
        var rewards = Ui<XpRewardFactory>(hud, "XpRewardFactory");
        rewards._canvasRectTransform = canvas;
        rewards._xpRewardPrefab = Resources.Load<XpReward>("prefabs/XpReward");
        rewards._targetRectTransform = xpBar._Bar.GetComponent<RectTransform>();
        // The particle object starts inactive.
        rewards._particleSystem = Ui<ParticleSystem>(rewards, "XpParticles", false);

        CheckIn(hud);
        // The HUD gets its own splash, settings, confirmation and popup objects, built as the
        // menu's are.
        hud._splashScreen = SplashScreens(hud);
        Activate();
    }

    /// <summary>The check-in panel: a toggle per emotions.json category, word toggles enough for the longest list, five okayness toggles.</summary>
    static void CheckIn(Component parent)
    {
        var checkIn = Ui<EmotionalCheckIn>(parent, "EmotionalCheckIn");
        var panel = checkIn._MainPanel = Panel<AnimatedPanel>(checkIn, "Panel");
        checkIn._Background = Ui<Image>(panel, "Background");
        checkIn._WelcomePanel = Ui<CanvasGroup>(panel, "Welcome");
        Ui<Button>(checkIn._WelcomePanel, "StartButton").onClick.AddListener(checkIn.NextPhase);
        var emotions = new EmotionsDAO();
        emotions.Parse("emotions");
        var categories = Ui<ToggleGroup>(panel, "Categories");
        // Select's index overload gives each lambda its own i, so a toggle turned on passes its
        // category's position to SetWordCategory. ToList runs the lambda once per category here,
        // since a lazy query would build the objects again on every enumeration.
        checkIn._Categories = emotions.EmotionWords.Keys.Select((name, i) =>
        {
            var toggle = Ui<Toggle>(categories, name);
            toggle.group = categories;
            toggle.onValueChanged.AddListener(on => { if (on) checkIn.SetWordCategory(i); });
            // Each category's background image is a child of _Background named after the category.
            return new EmotionalCheckIn.Category { Name = name, Toggle = toggle, Icon = Ui<Image>(toggle, "Icon"), Background = Ui<Image>(checkIn._Background, name) };
        }).ToList();
        checkIn._WordToggles = Ui<RectTransform>(panel, "Words");
        // This makes enough word toggles for the longest list: lists of 6, 9 and 4 words give 9.
        // Max throws on an empty set, so the emotions data needs at least one category.
        for (int i = emotions.EmotionWords.Values.Max(words => words.Length); i > 0; i--)
            Ui<Text>(Ui<Toggle>(checkIn._WordToggles, "Word").gameObject.AddComponent<Image>(), "Label");
        checkIn._WordsHint = Part(panel, "WordsHint", true);
        checkIn._OkaynessPanel = Part(panel, "Okayness", true);
        checkIn._OkaynessToggles = Ui<ToggleGroup>(checkIn._OkaynessPanel.transform, "OkaynessToggles").transform;
        for (int i = 0; i < 5; i++)
        {
            var toggle = Ui<Toggle>(checkIn._OkaynessToggles, "Okayness" + i);
            toggle.targetGraphic = toggle.gameObject.AddComponent<Image>();
            Ui<Image>(toggle, "Face");
            toggle.group = checkIn._OkaynessToggles.GetComponent<ToggleGroup>();
            // The group is set before isOn, and index 2 is the middle of the five, so Okayness2
            // starts chosen.
            toggle.isOn = i == 2;
        }
        checkIn._SummaryPanel = Part(panel, "Summary", true);
        checkIn._SummaryImage = Ui<Image>(checkIn._SummaryPanel.transform, "SummaryImage");
        checkIn._CancelButton = Ui<Button>(panel, "CancelButton");
        checkIn._CancelButton.onClick.AddListener(checkIn.Hide);
        checkIn._ContinueButton = Ui<Button>(panel, "ContinueButton");
        // Continue and Finish both advance through NextPhase, while Cancel hides the panel.
        checkIn._ContinueButton.onClick.AddListener(checkIn.NextPhase);
        checkIn._FinishButton = Ui<Button>(panel, "FinishButton");
        checkIn._FinishButton.onClick.AddListener(checkIn.NextPhase);
        checkIn._XpAwardElement = checkIn._FinishButton.GetComponent<RectTransform>();
    }

    /// <summary>Splash, settings, delete confirmation and the yes/no popup, hidden; returns the splash screen.</summary>
    static SplashScreen SplashScreens(Component canvas)
    {
        // Program finds screens with GameObject.Find by type name, which returns only active
        // objects. These names must therefore equal their type names, and hidden screens are
        // skipped until shown.
        var splash = Ui<SplashScreen>(canvas, "SplashScreen", false);
        var settings = splash._settingsScreen = Ui<SettingsScreen>(canvas, "SettingsScreen", false);
        var confirmation = Ui<ConfirmationPopup>(canvas, "ConfirmationPopup", false);
        settings._SplashScreen = confirmation._splashScreen = splash;
        settings._ConfirmationScreen = confirmation.gameObject;
        confirmation._settingsScreen = settings;
        // The popup object itself is active, but its PopupCanvas child starts hidden. Program
        // prompts for yes or no only while that canvas is active in the hierarchy.
        var popup = Ui<YesNoPopup>(canvas, "YesNoPopup");
        popup._Canvas = Part(popup, "PopupCanvas");
        popup._Title = Ui<Text>(popup._Canvas.transform, "Title");
        popup._Description = Ui<Text>(popup._Canvas.transform, "Description");
        return splash;
    }

    /// <summary>The loading screen's hidden canvas with the sliding background, bar and text.</summary>
    static void Loading(LoadingScreen loading)
    {
        // This object is named LoadingCanvas and starts hidden, and Program gives the player no
        // prompt while an object by that name is active.
        loading._canvas = Ui<Canvas>(loading, "LoadingCanvas", false);
        loading._bgImage = Ui<Image>(loading._canvas, "Background");
        loading._loadingBarFill = Ui<Image>(loading._bgImage, "LoadingBarFill");
        loading._loadingText = Ui<Text>(loading._bgImage, "LoadingText");
    }

    /// <summary>A map pin: its icon, its label and a button that selects it; a place's pin also its name, description and location.</summary>
    public static void Pin(MapPin pin, string description = null, Transform location = null)
    {
        // Only a pin with a location gets a name, taken from its object, so the prefab keeps null.
        pin._Name = location ? pin.name : null;
        pin._Description = description;
        pin._LocationWP = location;
        pin._IconImage = pin.gameObject.AddComponent<Image>();
        pin._LabelText = Ui<Text>(pin, "Label");
        pin.gameObject.AddComponent<Button>().onClick.AddListener(pin.Select);
    }

    public static InventoryItemButton Item(Component parent, ItemType item, float angle, UnityEngine.Events.UnityAction click)
    {
        // The object is named from the item, e.g. "MapButton".
        var button = Ui<InventoryItemButton>(parent, item + "Button");
        button._requiredItem = item;
        button._launchAngle = angle;
        button.gameObject.AddComponent<Image>();
        Ui<Image>(button, "Icon");
        button.GetComponent<Button>().onClick.AddListener(click);
        // The Button starts disabled, so the item takes no clicks until something enables it.
        button.GetComponent<Button>().enabled = false;
        return button;
    }

    /// <summary>A hidden panel shown and hidden by its half-second animation clip.</summary>
    public static T Panel<T>(Component parent, string name) where T : AnimatedPanel
    {
        // The panel object starts inactive. Its clip is named after the panel and lasts 0.5 s, and
        // T goes on the same object as the Animation.
        var animation = Ui<Animation>(parent, name, false);
        animation.clip = new AnimationClip { name = name, length = 0.5f };
        return animation.gameObject.AddComponent<T>();
    }

    /// <summary>A place; one that the guide walks to is a trigger tagged OracleWP that it reaches within 1.5 m.</summary>
    public static Transform Waypoint(Component parent, string name, Vector3 position, float yaw, bool guideTarget = false)
    {
        // The waypoint is active, unlike Part's default, so its trigger works from the start.
        var waypoint = Part(parent, name, true).transform;
        waypoint.position = position;
        waypoint.rotation = Quaternion.Euler(0, yaw, 0);
        if (guideTarget)
        {
            waypoint.tag = "OracleWP";
            var trigger = waypoint.gameObject.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            // Radius 1 plus the guide's capsule, at Unity's default 0.5 m radius, makes overlap
            // start about 1.5 m apart on the ground plane.
            trigger.radius = 1;
        }
        return waypoint;
    }

    /// <summary>A prefab that Resources.Load("prefabs/" + name) returns.</summary>
    public static T Prefab<T>(string name) where T : Component
    {
        // Prefabs stay active and outside s_Roots, so Activate never touches them. Each one gets a
        // RectTransform whatever T is.
        var go = new GameObject(name);
        EngineHost.RegisterAsset("prefabs/" + name, go);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    public static T Root<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        // The object stays inactive until Activate, so the builder can fill serialized fields
        // before Unity wakes the components.
        go.SetActive(false);
        s_Roots.Add(go);
        return go.AddComponent<T>();
    }

    public static GameObject Part(Component parent, string name, bool active = false)
    {
        var go = new GameObject(name);
        // Passing false keeps the local position at zero, so the child starts at its parent's
        // position until moved.
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    public static T Ui<T>(Component parent, string name, bool active = true) where T : Component
    {
        // Ui objects default to active, unlike Part.
        var go = Part(parent, name, active);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    public static void Activate()
    {
        // Roots switch on in creation order: on the island, the managers wake first and the HUD
        // before the game.
        foreach (var go in s_Roots)
            go.SetActive(true);
        s_Roots.Clear();
    }
}

/// <summary>
/// Stands for the root motion of the walk animation, which moves the guide in the game and which the stand-in animator
/// lacks: while "isWalking" is set, the object steps forward at walking speed.
/// </summary>
public class RootMotion : MonoBehaviour
{
    /// <summary>
    /// The speed is in metres per second along forward.
    /// </summary>
    public float _Speed = 1;

    void Update()
    {
        // The step is scaled by deltaTime, so at 1 m/s a 1/30 s frame moves the guide about 0.033
        // m.
        if (GetComponent<Animator>().GetBool("isWalking"))
            transform.position += transform.forward * _Speed * Time.deltaTime;
    }
}

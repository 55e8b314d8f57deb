/*
 * Exercises the cave: its bookshelf of story previews and details, the chapter audio players and
 * the first-person look. EnterCave first plays the island's Introduction conversation to unlock
 * the stories. It then builds the cave's camera, HUD, shelf panel, details and one player per
 * chapter, using the local Fill helper to create unset UI and GameObject fields by reflection, and
 * puts a clickable shelf model ahead of the camera. The tests tap or drive these objects and check
 * the shelf state, field of view, story save data, analytics and ambience ducking, with Previews,
 * Players and Pick reading and pressing the shelf's generated children in order.
 */
using System.Linq;
using EvnoVia.Cave;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EvnoVia.Tests
{
    using Game = EvnoVia.Cave.Game;
    using GameHud = EvnoVia.Cave.GameHud;

    public class CaveTests : GameTest
    {
        /// <summary>
        /// Story save data, holding the favourites, the warning flag, variables and played chapters
        /// that the tests check.
        /// </summary>
        static PlayerSessionDAO.StoryDAO DAO => StoryManager.DAO;
        Bookshelf m_Shelf;
        AudioSource m_Ambience;
        GameObject BackButton => GameHud.Instance._BackButton.gameObject;
        /// <summary>
        /// Story names of the previews in on-screen child order, which shows how the shelf sorts
        /// them.
        /// </summary>
        string[] Previews => m_Shelf._PreviewScroll.content.GetComponentsInChildren<StoryPreview>().Select(p => p.Story).ToArray();
        /// <summary>
        /// Players in child order: index 0 is ThePerson and index 1 TheChallenge, as created in
        /// EnterCave.
        /// </summary>
        StoryAudioPlayer[] Players => m_Shelf._Details._PlayersParent.GetComponentsInChildren<StoryAudioPlayer>();

        /// <summary>
        /// Presses the preview at that child index, so after a re-sort the same index can mean
        /// another story.
        /// </summary>
        void Pick(int preview) => m_Shelf._PreviewScroll.content.GetChild(preview).GetComponent<Button>().onClick.Invoke();

        /// <summary>The cave after the island's managers and Introduction, which unlocks the stories (a 10 s clip for two chapters); the shelf 5 m ahead of the look camera, its HUD and panel.</summary>
        void EnterCave(params string[] favourites)
        {
            Scenes.Register();
            Scenes.Root<ApplicationManager>("ApplicationManager").enabled = false; // started on the island
            Scenes.Root<StoryManager>("StoryManager");
            Scenes.Root<CharacterLookup>("CharacterLookup");
            Scenes.Activate();
            var story = StoryManager.Instance;
            // Answering the Introduction with a name, an age and the first response, then
            // continuing to its end, gives the story state the cave needs before the favourites
            // are set.
            story.StartConversation("Introduction");
            story.UserInput("Sam");
            story.UserInput("12");
            story.Continue();
            story.PlayerResponse(0);
            while (story.IsConversationActive)
                story.Continue();
            DAO.FavouriteStories = favourites.ToHashSet();

            void Fill(Component c)
            {
                // Only public fields that are still null are filled: GameObject fields get a part
                // named after the field, and UnityEngine.UI fields get a new component of that
                // type on a child RectTransform; other fields, such as the HUD's Bookshelf, are
                // left for the test to set.
                foreach (var f in c.GetType().GetFields().Where(f => f.GetValue(c) == null))
                    if (f.FieldType == typeof(GameObject))
                        f.SetValue(c, Scenes.Part(c, f.Name));
                    else if (f.FieldType.Namespace == "UnityEngine.UI")
                        f.SetValue(c, Scenes.Ui<RectTransform>(c, f.Name).gameObject.AddComponent(f.FieldType));
            }
            var camera = Scenes.Root<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.gameObject.AddComponent<FirstPersonPlayer>();
            Scenes.Root<Game>("Game");
            m_Ambience = Scenes.Root<AudioSource>("Ambience");
            m_Ambience.volume = 0.8f;
            var hud = Scenes.Root<GameHud>("GameHud");
            Fill(hud);
            m_Shelf = hud._Bookshelf = Scenes.Panel<Bookshelf>(hud, "Bookshelf");
            m_Shelf.gameObject.SetActive(true);
            Fill(m_Shelf);
            // Fill created the ScrollRect itself, but its content still has to be set; Previews
            // and Pick read the previews as children of this content.
            m_Shelf._PreviewScroll.content = Scenes.Ui<RectTransform>(m_Shelf._PreviewScroll, "Content");
            m_Shelf._PreviewPrefab = Scenes.Prefab<StoryPreview>("StoryPreview");
            // Each preview gets a Button, whose onClick is what Pick invokes.
            m_Shelf._PreviewPrefab.gameObject.AddComponent<Button>();
            Fill(m_Shelf._PreviewPrefab);
            var details = m_Shelf._Details = Scenes.Ui<StoryDetails>(m_Shelf, "Details");
            // Assigned before Fill, so Fill's null check keeps this part as the parent of the
            // chapter players.
            details._PlayersParent = Scenes.Part(details, "Players", true);
            Fill(details);
            foreach (var chapter in new[] { StoryChapter.ThePerson, StoryChapter.TheChallenge })
            {
                var player = Scenes.Ui<StoryAudioPlayer>(details._PlayersParent.transform, chapter.ToString());
                player._Chapter = chapter;
                // Each player ducks the ambience source, whose 0.8 volume drops to 0.08 while a
                // chapter plays.
                player._DuckList = new() { m_Ambience };
                Fill(player);
            }
            // 441000 samples at 44100 Hz make each chapter clip 10 s long, so 1 s of play fills a
            // tenth of the progress bar.
            m_Shelf._Resources = new[] { "Amira", "Tom" }.Select(story => new StoryResources { Story = story, ThePerson = AudioClip.Create(story + "1", 441000, 1, 44100, false), TheChallenge = AudioClip.Create(story + "3", 441000, 1, 44100, false) }).ToArray();
            var model = Scenes.Root<BookshelfInteraction>("BookshelfModel");
            model._Bookshelf = m_Shelf;
            // The model sits 5 m along z, on the InteractiveElement layer and with a collider,
            // which is what the first test's tap must hit.
            model.transform.position = new Vector3(0, 0, 5);
            model.gameObject.layer = LayerMask.NameToLayer("InteractiveElement");
            model.gameObject.AddComponent<SphereCollider>();
            Scenes.Part(model, "SelectionBillboard", true);
            Scenes.Activate();
            EngineHost.Run(2 / 30f);
        }

        /// <summary>Enter, tap the shelf, pick a story, back to the previews, back out.</summary>
        [Fact]
        public void TapTheShelfPickAStoryAndLeaveIt()
        {
            EnterCave();
            Assert.Equal(LocationType.Cave, ApplicationManager.Instance.PlayerSessionDAO.Player.CurrentLocation);
            Assert.Equal("Enter Cave", StoryManager.Instance.LastConversationStarted);
            Assert.False(BackButton.activeSelf);
            // The back button stays hidden while Enter Cave runs and shows once it is continued
            // past.
            StoryManager.Instance.Continue();
            Assert.True(BackButton.activeSelf);

            // A Began touch and then an Ended touch at the same point, one step each, make a tap,
            // after which no touch remains.
            EngineHost.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(540, 960) });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(540, 960) });
            EngineHost.Step();
            EngineHost.SetTouches();
            Assert.False(BackButton.activeSelf);
            EngineHost.Run(2);
            // The camera's field of view is 90 while the panel is shown and returns to 60 once it
            // is hidden.
            Assert.Equal(AnimatedPanelState.Shown, m_Shelf.AnimationState);
            Assert.Equal(90, Camera.main.fieldOfView);
            Assert.Equal("Bookshelf", StoryManager.Instance.LastConversationStarted);
            StoryManager.Instance.Continue();
            Assert.Equal(new[] { "Amira", "Tom" }, Previews);

            // Without favourites, preview 1 is Tom; the first Back returns from details to
            // previews, and the second closes the panel.
            Pick(1);
            Assert.Equal(BookshelfState.Details, m_Shelf.BookshelfState);
            Assert.Equal("Tom", m_Shelf._Details._NameText.text);
            Assert.False(m_Shelf._PreviewScroll.gameObject.activeSelf);
            m_Shelf.Back();
            Assert.Equal(BookshelfState.Preview, m_Shelf.BookshelfState);
            Assert.True(m_Shelf._PreviewScroll.gameObject.activeSelf);
            m_Shelf.Back();
            EngineHost.Run(2);
            Assert.Equal(AnimatedPanelState.Hidden, m_Shelf.AnimationState);
            Assert.Equal(60, Camera.main.fieldOfView);
            Assert.True(BackButton.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Favourites lead the shelf and follow the toggle; the content warning shows on the first story that has one, once.</summary>
        [Fact]
        public void FavouritesLeadAndTheWarningShowsOnce()
        {
            EnterCave("Tom");
            // Tom is a favourite, so he leads, and his preview shows the favourite, warning and
            // new marks.
            Assert.Equal(new[] { "Tom", "Amira" }, Previews);
            var tom = m_Shelf._PreviewScroll.content.GetChild(0).GetComponent<StoryPreview>();
            Assert.True(tom._Favourite.activeSelf && tom._WarningIcon.activeSelf && tom._New.activeSelf);
            Pick(1);
            // Amira has no warning, so neither the info panel nor the flag is set.
            Assert.False(m_Shelf._WarningInfo.activeSelf || DAO.WarningDisplayed);
            m_Shelf.Back();
            Pick(0);
            Assert.True(m_Shelf._WarningInfo.activeSelf && DAO.WarningDisplayed);
            Assert.True(m_Shelf._Details._FavouriteOnButton.activeSelf);
            m_Shelf._WarningInfo.SetActive(false);
            // Turning Tom's favourite off empties the set, and the previews return to Amira then
            // Tom, so index 1 is Tom again and his warning is not shown a second time.
            m_Shelf._Details.ToggleFavourite();
            Assert.True(m_Shelf._Details._FavouriteOffButton.activeSelf);
            Assert.Empty(DAO.FavouriteStories);
            m_Shelf.Back();
            Assert.Equal(new[] { "Amira", "Tom" }, Previews);
            Pick(1);
            Assert.False(m_Shelf._WarningInfo.activeSelf);
        }

        /// <summary>Playing ducks the cave audio and tracks the bar; seeking, pausing, completion once, restart from a full bar, a chapter taking the source; the volume comes back each time.</summary>
        [Fact]
        public void ChapterPlayerTracksProgressAndMarksThePlayedChapter()
        {
            EnterCave();
            Pick(1);
            var (person, challenge) = (Players[0], Players[1]);
            var source = m_Shelf._Details.GetComponent<AudioSource>();
            Assert.True(person._New.activeSelf && challenge._WarningIcon.activeSelf && !person._WarningIcon.activeSelf);
            person.TogglePlayback();
            Assert.True(source.isPlaying && person._PauseButton.activeSelf);
            // The 0.8 ambience ducked to a tenth gives 0.08, and the first play also sets
            // $HasPlayedAnyStory.
            Assert.Equal(0.08f, m_Ambience.volume, 3);
            Assert.Equal("1", DAO.Variables["$HasPlayedAnyStory"]);
            EngineHost.Run(1);
            Assert.Equal(0.1f, person._ProgressBar.value, 1);
            // Setting the bar to 0.9 seeks the 10 s clip to 9 s.
            person._ProgressBar.value = 0.9f;
            Assert.Equal(9, source.time, 1);
            person.TogglePlayback();
            Assert.False(source.isPlaying);
            Assert.Equal(0.8f, m_Ambience.volume, 3);

            // Resuming at 9 s and running 1.2 s passes the 10 s end: the chapter is marked played,
            // New clears, a single completion is logged, and the ambience returns to 0.8.
            person.TogglePlayback();
            EngineHost.Run(1.2f);
            Assert.False(person._New.activeSelf);
            Assert.Contains(new PlayerSessionDAO.PlayedStoryAudioFileDAO("Tom", StoryChapter.ThePerson), DAO.PlayedStoryChapters);
            Assert.Single(EngineHost.AnalyticsEvents, e => e.name == "Cave Chapter Completed");
            Assert.True(person._PlayButton.activeSelf);
            Assert.Equal(0.8f, m_Ambience.volume, 3);
            // Playing after completion restarts from 0 instead of from the full bar.
            person.TogglePlayback();
            Assert.Equal(0, source.time);
            // The other chapter takes the shared AudioSource: the first player shows Play again,
            // and the ambience stays ducked until this one pauses.
            challenge.TogglePlayback();
            EngineHost.Step();
            Assert.True(person._PlayButton.activeSelf && challenge._PauseButton.activeSelf);
            Assert.Equal(0.08f, m_Ambience.volume, 3);
            challenge.TogglePlayback();
            Assert.Equal(0.8f, m_Ambience.volume, 3);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>A drag turns the view from where it started; while locked touches are ignored and the view eases to the target.</summary>
        [Fact]
        public void LookDragsAndLocks()
        {
            EnterCave();
            var look = FirstPersonPlayer.Instance.transform;
            // Each touch's x is 500 plus half the drop in y, so the drag lowers y by 20 and raises
            // x by 10; the expected 20° pitch and 10° yaw equal that single displacement although
            // Moved is sent twice, so the turn is measured from where the drag began.
            foreach (var (phase, y) in new[] { (TouchPhase.Began, 500), (TouchPhase.Moved, 480), (TouchPhase.Moved, 480), (TouchPhase.Ended, 480) })
            {
                EngineHost.SetTouches(new Touch { phase = phase, position = new Vector2(500 + (500 - y) / 2, y) });
                EngineHost.Step();
            }
            Assert.Equal(20, look.localEulerAngles.x, 1);
            Assert.Equal(10, look.localEulerAngles.y, 1);

            // Seen from the origin, (5, 0, 5) lies 45° to the side at the same height, so after 8
            // s the view has eased to pitch 0 and yaw 45; the back button stays hidden until
            // Unlock.
            var target = Scenes.Part(m_Shelf, "Target", true).transform;
            target.position = new Vector3(5, 0, 5);
            FirstPersonPlayer.Instance.Lock(target);
            Assert.False(BackButton.activeSelf);
            EngineHost.Run(8);
            Assert.Equal(0, look.localEulerAngles.x, 0);
            Assert.Equal(45, look.localEulerAngles.y, 0);
            FirstPersonPlayer.Instance.Unlock();
            Assert.True(BackButton.activeSelf);
        }
    }
}

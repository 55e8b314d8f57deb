/*
 * Builds the island once per test and places a prompt trigger holding one interaction of a chosen
 * kind. It then moves the player by teleporting and running frames to check when interactions
 * fire: the mailbox, a tapped conversation spot, the guide hut panel, and the cave and pool
 * entries. Scene loads are registered with callbacks that record the loaded name in m_Loaded
 * instead of switching scenes. Time advances with EngineHost.Run, so conversations are stopped by
 * hand rather than read through.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Kind = EvnoVia.InteractionTrigger.interactive_element_type;
using Mode = PlayerMovementController.MovementMode;

namespace EvnoVia.Tests
{
    public class InteractionTests : GameTest
    {
        /// <summary>
        /// Null until the first Island call; this null check is what builds the island only once
        /// per test instance.
        /// </summary>
        Player m_Player;
        /// <summary>
        /// Name of the last scene whose load callback ran; a later load overwrites it.
        /// </summary>
        string m_Loaded;

        /// <summary>The island past its intro (built on the first call), then an interaction at the place under its prompt trigger.</summary>
        T Island<T>(Vector3 at, Kind kind = Kind.INTERACTIVE_ELEMENT_INTERNAL) where T : Interaction
        {
            if (!m_Player)
            {
                // Movement mode is a static field, so it is reset first to keep a lock left by an
                // earlier test from carrying over.
                PlayerMovementController.movementMode = Mode.Hold;
                Scenes.Register();
                foreach (string scene in new[] { "cave", "pool", "treehouse" })
                    EngineHost.RegisterScene(scene, () => m_Loaded = scene);
                Scenes.Island();
                Returning();
                m_Player = CharacterLookup.Instance.Player;
                EngineHost.Run(0.1f);
                // Stopping the island's opening talk frees the player for the test.
                StoryManager.Instance.StopConversation();
            }
            // Each call adds a new trigger root named after the interaction type, so one test can
            // hold several.
            var trigger = Scenes.Root<InteractionTrigger>(typeof(T).Name);
            trigger.transform.position = at;
            var zone = trigger.gameObject.AddComponent<SphereCollider>();
            zone.isTrigger = true;
            // The radius is 2 around the trigger; Go(x, -2.3) stands 2.3 from a spot at z = 0, and
            // Go(x, 0) stands on it.
            zone.radius = 2;
            var prompt = Scenes.Part(trigger, "Prompt", true);
            // External prompts are spawned from this registered asset as "Prompt(Clone)" on each
            // visit; an internal prompt is the child itself.
            if (kind == Kind.INTERACTIVE_ELEMENT_EXTERNAL)
                EngineHost.RegisterAsset("prefabs/Prompt", prompt);
            // Both fields are private, so reflection sets the prompt object and its kind.
            foreach (var (field, value) in new (string, object)[] { ("_interactiveElement", prompt), ("_interactiveElementType", kind) })
                typeof(InteractionTrigger).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(trigger, value);
            var spot = Scenes.Part(trigger, "Spot", true);
            // The spot carries its own trigger collider on the InteractiveElement layer, and the
            // tap test aims at this object's position.
            spot.layer = LayerMask.NameToLayer("InteractiveElement");
            spot.AddComponent<SphereCollider>().isTrigger = true;
            Scenes.Part(spot.transform, "SelectionBillboard", true);
            var interaction = spot.AddComponent<T>();
            Scenes.Activate();
            // One step lets the new objects run their first frame before the player moves.
            EngineHost.Step();
            return interaction;
        }

        void Go(float x, float z, float seconds = 0.1f)
        {
            // Teleports at ground level; y stays 0.
            m_Player.transform.position = new Vector3(x, 0, z);
            EngineHost.Run(seconds);
        }

        /// <summary>Nearing the mailbox pops its prompt in; stepping up fires it once per entry, locking the player for its conversation; the prompt pops out on leaving.</summary>
        [Fact]
        public void MailboxFiresOncePerEntry()
        {
            var mailbox = Island<MailboxInteraction>(new Vector3(10, 0, 0));
            mailbox._FlagAnimator = mailbox.gameObject.AddComponent<Animator>();
            var prompt = mailbox.transform.parent.Find("Prompt");
            // One second lets the prompt finish popping in to full scale.
            Go(10, -2.3f, 1);
            Assert.True(prompt.gameObject.activeSelf);
            Assert.Equal(1, prompt.localScale.x, 2);
            Go(10, 0);
            Assert.Equal("Mailbox", StoryManager.Instance.LastConversationStarted);
            Assert.Equal(Mode.Locked, PlayerMovementController.movementMode);
            StoryManager.Instance.StopConversation();
            // Staying on the spot after the talk is stopped does not fire it again; only leaving
            // and re-entering does.
            Go(10, 0);
            Assert.False(StoryManager.Instance.IsConversationActive);
            Go(10, -2.3f);
            Go(10, 0);
            Assert.True(StoryManager.Instance.IsConversationActive);
            StoryManager.Instance.StopConversation();
            // After half a second far away, the prompt pops out and is switched off.
            Go(10, -10, 0.5f);
            Assert.False(prompt.gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Locked, an interaction hides its billboard and walking in does nothing; a tap fires it, and a conversation spot then rests until its talk ends and 10 s pass.</summary>
        [Fact]
        public void ActivationOnlyWhileValid()
        {
            var spot = Island<ConversationInteraction>(new Vector3(0, 0, 4));
            spot._conversationId = "Mailbox";
            var billboard = spot.transform.Find("SelectionBillboard").gameObject;
            // With controls off, walking onto the spot neither fires it nor shows its billboard.
            m_Player.SetControlsEnabled(false);
            Go(0, 4);
            Assert.False(billboard.activeSelf);
            Assert.False(StoryManager.Instance.IsConversationActive);
            m_Player.SetControlsEnabled(true);
            // Four units away, the billboard shows but nothing fires until the spot is tapped.
            Go(0, 0);
            Assert.True(billboard.activeSelf);
            EngineHost.SetTouches(new Touch { phase = TouchPhase.Began, position = Camera.main.WorldToScreenPoint(spot.transform.position) });
            EngineHost.Step();
            // Clearing the touches right after one step keeps the tap from repeating.
            EngineHost.SetTouches();
            Assert.Equal("Mailbox", StoryManager.Instance.LastConversationStarted);
            StoryManager.Instance.StopConversation();
            // The rest lasts 10 s from the talk's end: hidden at 9.5 s, shown again by 10.5 s.
            EngineHost.Run(9.5f);
            Assert.False(billboard.activeSelf);
            EngineHost.Run(1);
            Assert.True(billboard.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>The guide's hut opens its panel and marks it opened; back closes it and frees the player without quitting; enter loads the tree house.</summary>
        [Fact]
        public void GuideHutPanelOpensClosesEnters()
        {
            var hut = Island<GuideHutInteraction>(new Vector3(-10, 0, 0));
            var panel = Scenes.Panel<GuideHutPanel>(GameHud.Instance, "GuideHutPanel");
            panel._EnterButton = Scenes.Ui<Button>(panel, "EnterButton");
            panel._CloseButton = Scenes.Ui<Button>(panel, "CloseButton");
            // The hut's panel field is private, so it is set by reflection.
            typeof(GuideHutInteraction).GetField("_GuideHutPanel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hut, panel);
            Go(-10, 0, 0.6f);
            Assert.Equal(AnimatedPanelState.Shown, panel.AnimationState);
            Assert.Equal("1", StoryManager.DAO.Variables["$openedHutPanel"]);
            // Escape acts as back here: it closes the panel and must not request that the app
            // quit.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Run(0.6f);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(Mode.Hold, PlayerMovementController.movementMode);
            Assert.False(EngineHost.QuitRequested);
            // Stepping off and back re-enters the trigger, which reopens the panel.
            Go(-10, -3);
            Go(-10, 0, 0.6f);
            panel._EnterButton.onClick.Invoke();
            EngineHost.Run(1);
            Assert.Equal("treehouse", m_Loaded);
        }

        /// <summary>The pool stays shut until a rock was collected; the cave's prompt is spawned and cleared per visit; cave and pool entries lock the player, show the loading screen, log the visit and load their scene.</summary>
        [Fact]
        public void CaveAndPoolEntries()
        {
            var cave = Island<CaveInteraction>(new Vector3(10, 0, 0), Kind.INTERACTIVE_ELEMENT_EXTERNAL);
            // This pool is made before any rock is collected, so its trigger root is switched off.
            var shut = Island<PoolInteraction>(new Vector3(-10, 0, 0));
            Assert.False(shut.transform.parent.gameObject.activeSelf);
            // Adding any rock id enables the pools created after it.
            ApplicationManager.Instance.PlayerSessionDAO.Pool.CollectedRocks.Add(1);
            var pool = Island<PoolInteraction>(new Vector3(0, 0, 10));
            Assert.True(pool.transform.parent.gameObject.activeSelf);
            Go(10, -2.3f);
            // The external prompt is created under the trigger on approach and is gone after 1.1 s
            // away.
            Assert.NotNull(cave.transform.parent.Find("Prompt(Clone)"));
            Go(10, -10, 1.1f);
            Assert.Null(cave.transform.parent.Find("Prompt(Clone)"));
            Go(10, 0);
            Assert.Equal(Mode.Locked, PlayerMovementController.movementMode);
            Assert.Equal("Entering cave...", LoadingScreen.Instance._loadingText.text);
            // Activating the pool while the cave entry is under way replaces the loading text, and
            // a second later the pool is the last scene loaded.
            pool.Activate();
            Assert.Equal("Entering pool...", LoadingScreen.Instance._loadingText.text);
            EngineHost.Run(1);
            Assert.Equal("pool", m_Loaded);
            Assert.True(GameObject.Find("AudioController(Clone)"));
            // Visit events are logged in entry order, cave then pool.
            Assert.Equal(new[] { "Cave", "Pool" }, EngineHost.AnalyticsEvents.FindAll(e => e.name == "Visit").ConvertAll(e => e.data["Location"]));
        }
    }
}

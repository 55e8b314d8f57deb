/*
 * Builds the island scene as a returning player and drives the HUD through button clicks and timed
 * frame steps. The tests cover opening and closing the backpack, each tool's panel and camera, the
 * found-item animation and the home button. Play, Spot, Walk and Pass are shared with the firefly
 * tests; Play must come first, since Spot and the scene lookups depend on what it creates. Pass is
 * how these tests advance time, and it reads each active conversation through so that no talk
 * holds up a frame loop.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EvnoVia.Tests
{
    public class HudTests : GameTest
    {
        /// <summary>The island after its launch talk (intro done, back from the cave), with a VFX factory and the found-item animation (net only), the player on the Player layer holding these items.</summary>
        internal static Player Play(params ItemType[] items)
        {
            Scenes.Register();
            Scenes.Island();
            var vfx = Scenes.Prefab<ParticleSystem>("Vfx").gameObject;
            // Every VFX id maps to the same prefab, so any effect the game asks for has an entry;
            // an id missing from the list throws, as the factory test shows.
            Scenes.Root<VfxFactory>("VfxFactory")._arrVfxInfo = ((VfxFactory.vfx_id_type[])System.Enum.GetValues(typeof(VfxFactory.vfx_id_type))).Select(id => new VfxFactory.VfxInfo { id = id, prefab = vfx }).ToArray();
            // Created inactive and switched on only after its fields below are set.
            var found = Scenes.Ui<ItemFoundAnimation>(GameHud.Instance, "ItemFound", false);
            found._canvasRectTransform = GameHud.Instance.GetComponent<RectTransform>();
            found._backpackRectTransform = GameHud.Instance._inventoryButton.GetComponent<RectTransform>();
            found._itemImage = Scenes.Ui<Image>(found, "Item", false);
            // Only the net has a sprite; a found item without one does not show, which
            // FoundItemFliesIntoTheBackpack relies on.
            found._itemFoundInfoList.Add(new ItemFoundAnimation.ItemFoundInfo { itemType = ItemType.Net, sprite = new Sprite() });
            found.gameObject.SetActive(true);
            Scenes.Activate();
            Returning();
            ApplicationManager.Instance.PlayerSessionDAO.Player.CurrentLocation = LocationType.Cave;
            // Items go straight into the story inventory; with none given, the backpack starts
            // empty.
            foreach (var item in items)
                StoryManager.Instance.Inventory.Add(item);
            var player = CharacterLookup.Instance.Player;
            // A short pass lets startup run before the caller acts.
            Pass(0.1f);
            return player;
        }

        /// <summary>Its prompt trigger and the interaction inside, as the island holds them; activates the scene's new roots.</summary>
        internal static T Spot<T>(Component owner) where T : Interaction
        {
            // Builds owner, then InteractionTrigger, then Interaction, then SelectionBillboard,
            // with the trigger collider on the interaction object.
            var interaction = Scenes.Part(Scenes.Part(owner, "InteractionTrigger", true).AddComponent<InteractionTrigger>(), "Interaction", true);
            Scenes.Part(interaction.transform, "SelectionBillboard", true);
            interaction.AddComponent<SphereCollider>().isTrigger = true;
            var spot = interaction.AddComponent<T>();
            Scenes.Activate();
            return spot;
        }

        internal static void Walk(Vector3 to)
        {
            // The player is teleported, and half a second of frames then lets the trigger report
            // the enter or exit.
            CharacterLookup.Instance.Player.transform.position = to;
            Pass(0.5f);
        }

        /// <summary>Runs frames for that long, reading every conversation line to its end.</summary>
        internal static void Pass(float seconds)
        {
            // Steps 1/30 s at a time until t reaches the given time, so Pass(1) runs about 30
            // frames and Pass(0.1f) three or four; float accumulation can shift the last step.
            for (float t = 0; t < seconds; t += 1 / 30f)
            {
                EngineHost.Step();
                // The existence check matters because the home-button restart can remove the story
                // manager partway through a pass. Continue is called until the talk ends, so
                // timing never waits on dialogue.
                while (StoryManager.Instance && StoryManager.Instance.IsConversationActive)
                    StoryManager.Instance.Continue();
            }
        }

        static GameHud Hud => GameHud.Instance;
        /// <summary>
        /// One flag per backpack item button, in the order Map, Notebook, Quest Log, Candle; true
        /// means the item flew out and can be pressed.
        /// </summary>
        static bool[] Out => Hud._inventoryButton._inventoryItemButtons.Select(b => b.GetComponent<Button>().enabled).ToArray();

        /// <summary>Each backpack tool takes the tool camera and hides the HUD (closing the backpack) while its panel is up, one tool at a time.</summary>
        [Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3)]
        public void ToolOpensItsPanelUnderTheToolCamera(int tool)
        {
            var player = Play(ItemType.Map, ItemType.Notebook, ItemType.QuestLog, ItemType.Candle);
            var camera = Camera.main.GetComponent<DungeonCrawlerCamera>();
            var home = camera.transform.position;
            // Panels are listed in the same order as the backpack buttons and the player's props,
            // so one index picks matching entries.
            var panels = new AnimatedPanel[] { Hud._mapPanel, Hud._notebookPanel, Hud._questLogPanel, Hud._fireflyPanel };
            Hud._inventoryButton.GetComponent<Button>().onClick.Invoke();
            Pass(1);
            Assert.Equal(InventoryButton.state_type.STATE_OPEN, Hud._inventoryButton.State);
            // All four items are held, so all four buttons are enabled.
            Assert.Equal(new[] { true, true, true, true }, Out);

            Hud._inventoryButton._inventoryItemButtons[tool].GetComponent<Button>().onClick.Invoke();
            Pass(0.5f);
            Assert.False(camera.enabled);
            // The tool camera has moved from where it started, and the later check expects it back
            // at exactly this point.
            Assert.NotEqual(home, camera.transform.position);
            Assert.False(Hud._homeButton.gameObject.activeSelf);
            Assert.Equal(InventoryButton.state_type.STATE_CLOSED, Hud._inventoryButton.State);
            Assert.Equal(PlayerMovementController.MovementMode.Locked, PlayerMovementController.movementMode);
            Assert.True(new[] { player._map, player._notebook, player._questLog, player._candle }[tool].activeSelf);
            // Presses the next tool while the first panel is up, wrapping from 3 to 0; the press
            // is expected to change nothing.
            Hud._inventoryButton._inventoryItemButtons[(tool + 1) % 4].GetComponent<Button>().onClick.Invoke();
            Pass(2);
            Assert.Equal(AnimatedPanelState.Shown, panels[tool].AnimationState);
            Assert.False(panels[(tool + 1) % 4].gameObject.activeSelf);
            Assert.True(new[] { player._map, player._notebook, player._questLog, player._candle }[tool].activeSelf);

            // Hiding the panel is what gives back the camera, the HUD and movement.
            panels[tool].Hide();
            Pass(1.5f);
            Assert.True(camera.enabled);
            Assert.Equal(home, camera.transform.position);
            Assert.True(Hud._homeButton.gameObject.activeSelf);
            Assert.Equal(PlayerMovementController.MovementMode.Hold, PlayerMovementController.movementMode);
            Assert.False(new[] { player._map, player._notebook, player._questLog, player._candle }[tool].activeSelf);
            // Single requires exactly one Backpack event, so the ignored second press must have
            // logged nothing.
            Assert.Equal(new[] { "Map", "Notebook", "Quest Log", "Candle" }[tool], EngineHost.AnalyticsEvents.Single(e => e.name == "Backpack").data["Interaction Type"]);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Only held items fly out; clicks mid-animation are ignored; hides nest and the first one closes the backpack; an empty backpack opens and closes.</summary>
        [Fact]
        public void BackpackIgnoresClicksMidwayAndHidesNest()
        {
            Play(ItemType.Notebook);
            var backpack = Hud._inventoryButton;
            backpack.GetComponent<Button>().onClick.Invoke();
            // The second click arrives while the backpack is still opening and is ignored.
            backpack.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(InventoryButton.state_type.STATE_OPENING, backpack.State);
            Pass(1);
            Assert.Equal(InventoryButton.state_type.STATE_OPEN, backpack.State);
            // Only the notebook, at index 1, is held.
            Assert.Equal(new[] { false, true, false, false }, Out);

            // Two hides need two shows: after one show the home button is still hidden.
            Hud.HideHud();
            Hud.HideHud();
            Pass(1);
            Assert.Equal(InventoryButton.state_type.STATE_CLOSED, backpack.State);
            Assert.Equal(new[] { false, false, false, false }, Out);
            Assert.False(backpack.GetComponent<Image>().enabled);
            Hud.ShowHud();
            Assert.False(Hud._homeButton.gameObject.activeSelf);
            Hud.ShowHud();
            Assert.True(Hud._homeButton.gameObject.activeSelf);
            Assert.True(backpack.GetComponent<Image>().enabled);

            // With the backpack empty, it still opens and closes.
            StoryManager.Instance.Inventory.Remove(ItemType.Notebook);
            backpack.GetComponent<Button>().onClick.Invoke();
            Pass(1);
            Assert.Equal(InventoryButton.state_type.STATE_OPEN, backpack.State);
            backpack.GetComponent<Button>().onClick.Invoke();
            Pass(1);
            Assert.Equal(InventoryButton.state_type.STATE_CLOSED, backpack.State);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>A given item with a sprite grows where it was found, then flies into the backpack and punches it; one without does not show.</summary>
        [Fact]
        public void FoundItemFliesIntoTheBackpack()
        {
            Play();
            var image = Hud.GetComponentInChildren<ItemFoundAnimation>()._itemImage;
            // Hammer has no entry in the found list, so no image shows.
            StoryManager.Instance.StartConversation("Missing Gadget: Hammer");
            StoryManager.Instance.Continue();
            Assert.False(image.gameObject.activeSelf);
            StoryManager.Instance.StartConversation("Missing Gadget: Net");
            StoryManager.Instance.Continue();
            Assert.True(image.gameObject.activeSelf);
            // The image starts at scale zero and grows to one over half a second.
            Assert.Equal(Vector3.zero, image.transform.localScale);
            Pass(0.5f);
            Assert.Equal(Vector3.one, image.transform.localScale);
            // There is no tween on the backpack yet; its punch comes only after the image arrives.
            Assert.Equal(0, iTween.Count(Hud._inventoryButton.gameObject));
            Pass(1);
            Assert.False(image.gameObject.activeSelf);
            // The image ends at the backpack's anchored position before it hides.
            Assert.Equal(Hud._inventoryButton.GetComponent<RectTransform>().anchoredPosition, image.rectTransform.anchoredPosition);
            Assert.Equal(1, iTween.Count(Hud._inventoryButton.gameObject));
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Home pauses under the splash screen; play resumes, or without the showIntro key restarts at the intro.</summary>
        [Theory, InlineData(true), InlineData(false)]
        public void HomeButtonPausesUntilPlay(bool introShown)
        {
            Play();
            if (introShown)
                PlayerPrefs.SetInt("showIntro", 0);
            Hud._homeButton.onClick.Invoke();
            // Home freezes game time at zero until play is pressed.
            Assert.Equal(0, Time.timeScale);
            Assert.True(Hud._splashScreen.gameObject.activeSelf);
            Hud._splashScreen.OnPlayButton_Click();
            Pass(3);
            // With the intro seen, the story manager remains; otherwise the intro replaces it and
            // BalloonIntroManager exists instead. Unity's bool conversion is false for a destroyed
            // object.
            Assert.Equal(introShown, (bool)StoryManager.Instance);
            Assert.Equal(!introShown, (bool)GameObject.Find("BalloonIntroManager"));
            if (introShown)
                Assert.Equal(1, Time.timeScale);
            // The Hud check covers the case where the restart destroyed the HUD.
            Assert.False(Hud && Hud._splashScreen.gameObject.activeSelf);
        }
    }
}

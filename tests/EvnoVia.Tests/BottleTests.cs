/*
 * Checks the message-bottle flow on the island through the HUD helpers: a bottle built at a fixed
 * spot, a walk up to it, then the talks, inventory, notebook page, collection, XP and analytics
 * that follow. Bottle assembles one bottle with its mesh and interaction and lets a moment pass;
 * the tests differ in what the player carries and which bottles are already collected beforehand.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace EvnoVia.Tests
{
    public class BottleTests : GameTest
    {
        static readonly Vector3 At = new Vector3(5, 0, 5);
        static NotebookPanel Notebook => GameHud.Instance._notebookPanel;

        /// <summary>A floating bottle at At with its mesh, prompt trigger and fishing interaction, as the island holds it.</summary>
        static MessageBottle Bottle(MessageBottleType type)
        {
            var bottle = Scenes.Root<MessageBottle>(type + "Bottle");
            bottle._BottleType = type;
            bottle.transform.position = At;
            Scenes.Part(bottle, "Mesh", true).AddComponent<MeshRenderer>();
            // The interaction's _Bottle link is set here so fishing acts on this bottle.
            HudTests.Spot<MessageBottleInteraction>(bottle)._Bottle = bottle;
            HudTests.Pass(0.1f);
            return bottle;
        }

        /// <summary>Without a rod the guide gives one and the bottle stays; the next visit fishes it onto its notebook page, then it is collected with XP.</summary>
        [Fact]
        public void RodFishesTheBottleIntoTheNotebook()
        {
            var player = HudTests.Play();
            var bottle = Bottle(MessageBottleType.LoveAndLoss);
            HudTests.Walk(At);
            Assert.True(StoryManager.Instance.IsConversationDisplayed("Missing Gadget: FishingRod"));
            Assert.Contains(ItemType.FishingRod, StoryManager.Instance.Inventory);
            // Leaving and returning gives a second visit, now with the rod; the first visit opened
            // no notebook.
            HudTests.Walk(Vector3.zero);
            Assert.False(Notebook.gameObject.activeSelf);

            HudTests.Walk(At);
            Assert.True(StoryManager.Instance.IsConversationDisplayed("First Bottle"));
            Assert.Contains(ItemType.Notebook, StoryManager.Instance.Inventory);
            Assert.True(player._fishingRod.activeSelf);
            HudTests.Pass(2);
            Assert.Equal(AnimatedPanelState.Shown, Notebook.AnimationState);
            Assert.True(Notebook._ContentPage.gameObject.activeSelf);
            Assert.Equal("Love and Loss", Notebook._ContentPage._titleText.text);
            Assert.True(Notebook._ContentPage._scrollRectContentTranform.childCount > 2);
            Assert.False(Notebook._BackButton.gameObject.activeSelf);
            // The bottle counts as collected only once the notebook closes, not when it is fished.
            Assert.Empty(StoryManager.DAO.CollectedBottles);

            Notebook._CloseButton.onClick.Invoke();
            HudTests.Pass(3);
            Assert.Equal(new[] { MessageBottleType.LoveAndLoss }, StoryManager.DAO.CollectedBottles);
            Assert.Equal(50, ApplicationManager.Instance.PlayerSessionDAO.Player.Xp);
            Assert.False(bottle.gameObject.activeSelf);
            Assert.Contains(EngineHost.AnalyticsEvents, e => e.name == "Message-in-bottle");
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>A collected bottle stays hidden on load; the last one left gets its own talk.</summary>
        [Fact]
        public void LastBottleTalk()
        {
            HudTests.Play(ItemType.FishingRod);
            // Skip(1) leaves the enum's first value out, so every other bottle type is already
            // collected.
            foreach (var type in System.Enum.GetValues(typeof(MessageBottleType)).Cast<MessageBottleType>().Skip(1))
                StoryManager.DAO.CollectedBottles.Add(type);
            // Records the first-bottle talk as already shown, so this visit is not treated as the
            // first.
            StoryManager.DAO.DisplayedConversations.Add("first bottle");
            // A bottle of a collected type is hidden as soon as it is built.
            Assert.False(Bottle(MessageBottleType.Nature).gameObject.activeSelf);
            Bottle(MessageBottleType.LoveAndLoss);
            HudTests.Walk(At);
            Assert.True(StoryManager.Instance.IsConversationDisplayed("Last Bottle"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

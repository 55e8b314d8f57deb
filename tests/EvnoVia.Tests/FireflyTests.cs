/*
 * Builds the island through HudTests helpers, places one firefly with its halos and catch
 * interaction at a fixed spot, then walks the player there and steps time. The tests check the
 * catch, the talks it triggers, the candle recall panel and the special fireflies' halo effects.
 * Fly<T> wires the firefly, and HudTests.Spot adds the prompt trigger and interaction under it, so
 * Fly must run after HudTests.Play has built the scene. HudTests.Pass reads every talk line
 * through while stepping, so an assertion made after a Pass sees conversations that have already
 * finished.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EvnoVia.Tests
{
    public class FireflyTests : GameTest
    {
        /// <summary>
        /// Read afresh on every use because each test rebuilds the scene and its story singleton.
        /// </summary>
        static StoryManager Story => StoryManager.Instance;
        /// <summary>
        /// Ground point under every firefly and the place Walk sends the player to; the firefly
        /// itself hangs one unit above it.
        /// </summary>
        static readonly Vector3 At = new Vector3(5, 0, 5);

        /// <summary>A firefly over At with its halos, its prompt trigger and its catch interaction, as the island holds it.</summary>
        static T Fly<T>(FireflyType type, int halos = 0) where T : Firefly
        {
            // The root is named after the type plus "Firefly", for example "AngryFirefly".
            var fly = Scenes.Root<T>(type + "Firefly");
            fly._fireflyType = type;
            fly.transform.position = At + Vector3.up;
            // SpecialFirefliesShowTheirFeelings reads this particle system's start colour, so
            // every firefly gets one.
            fly.gameObject.AddComponent<ParticleSystem>();
            // The halo array is private, so reflection fills it. The halos are made here, before
            // Spot adds the trigger, which keeps them as children 0 to halos-1 for the index
            // lookups in SpecialFirefliesShowTheirFeelings. With halos = 0 an empty array is set.
            typeof(Firefly).GetField("_arrHalo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(fly, Enumerable.Range(0, halos).Select(i =>
            {
                // The flag is true only for halo 0, so the overwhelmed firefly starts with just
                // its first halo shown.
                var halo = Scenes.Part(fly, "Halo", i == 0);
                halo.AddComponent<Halo>();
                // The red channel equals the halo index, so halo 1 carries Color(1, 0, 0) and the
                // particle colour check can tell which halo is current.
                halo.AddComponent<HaloColor>()._color = new Color(i, 0, 0);
                return halo;
            }).ToArray());
            // Points the interaction back at this firefly, so walking into its trigger acts on it.
            HudTests.Spot<FireflyInteraction>(fly)._Firefly = fly;
            HudTests.Pass(0.1f);
            return fly;
        }

        /// <summary>The net catches it under the catch camera; the first-firefly talk gives the candle, its own talk marks it caught, XP follows.</summary>
        [Fact]
        public void NetCatchesTheFireflyWithTalksAndXp()
        {
            var player = HudTests.Play(ItemType.Net);
            var fly = Fly<Firefly>(FireflyType.Angry);
            HudTests.Walk(At);
            // Once the player stands at the firefly the catch begins, and the follow camera stays
            // off and the home button hidden until it ends.
            Assert.False(Camera.main.GetComponent<DungeonCrawlerCamera>().enabled);
            Assert.False(GameHud.Instance._homeButton.gameObject.activeSelf);
            Assert.True(player._net.activeSelf);
            // Unity's bool conversion is false for a missing or destroyed component, so this
            // expects the prompt trigger to be gone as soon as the catch starts.
            Assert.False(fly.GetComponentInChildren<InteractionTrigger>());
            HudTests.Pass(1.5f);
            Assert.Equal(FireflyState.Caught, fly.State);
            Assert.True(player._net.activeSelf);

            // Seven more seconds cover the end of the catch and both talks, which Pass reads to
            // their end.
            HudTests.Pass(7);
            Assert.True(Story.IsConversationDisplayed("First Firefly"));
            Assert.False(Story.IsConversationDisplayed("Last Firefly"));
            Assert.True(fly.IsCaught);
            Assert.Contains(ItemType.Candle, Story.Inventory);
            // 25 XP is expected after this single catch and its talks.
            Assert.Equal(25, ApplicationManager.Instance.PlayerSessionDAO.Player.Xp);
            Assert.Equal(FireflyState.Inactive, fly.State);
            Assert.False(fly.gameObject.activeSelf);
            Assert.True(Camera.main.GetComponent<DungeonCrawlerCamera>().enabled);
            Assert.True(GameHud.Instance._homeButton.gameObject.activeSelf);
            Assert.Equal(PlayerMovementController.MovementMode.Hold, PlayerMovementController.movementMode);
            Assert.False(player._net.activeSelf);
            Assert.Contains(EngineHost.AnalyticsEvents, e => e.name == "Firefly" && FireflyType.Angry.Equals(e.data["Firefly Type"]));
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Without a net the guide hands one over and the firefly stays; coming back catches it.</summary>
        [Fact]
        public void WithoutNetTheGuideGivesOneAndTheNextVisitCatches()
        {
            HudTests.Play();
            var fly = Fly<Firefly>(FireflyType.Sad);
            HudTests.Walk(At);
            Assert.True(Story.IsConversationDisplayed("Missing Gadget: Net"));
            Assert.Contains(ItemType.Net, Story.Inventory);
            Assert.Equal(FireflyState.Flying, fly.State);
            // Walking away and back leaves and then re-enters the trigger; standing still would
            // not fire the interaction a second time.
            HudTests.Walk(Vector3.zero);
            HudTests.Walk(At);
            HudTests.Pass(1);
            Assert.Equal(FireflyState.Caught, fly.State);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>The last firefly gets its talk unless it is also the first; catching every type starts the check-in.</summary>
        [Theory, InlineData(true), InlineData(false)]
        public void LastFireflyTalkThenCheckIn(bool firstSeen)
        {
            HudTests.Play(ItemType.Net);
            // Marks every type except Despair as met, so catching Despair completes the set.
            foreach (var type in Firefly.AllFireflyTypes.Where(t => t != FireflyType.Despair))
                StoryManager.DAO.DisplayedConversations.Add("firefly_" + type);
            // When false, Despair is both the first and the last catch, so only the first-firefly
            // talk is expected.
            if (firstSeen)
                StoryManager.DAO.DisplayedConversations.Add("first firefly");
            Fly<Firefly>(FireflyType.Despair);
            HudTests.Walk(At);
            HudTests.Pass(8);
            // The last-firefly talk shows only when the first-firefly key was set beforehand.
            Assert.Equal(firstSeen, Story.IsConversationDisplayed("Last Firefly"));
            Assert.True(Story.IsConversationDisplayed("First Firefly"));
            Assert.True(Story.IsConversationDisplayed("Emotional Check-in"));
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>The candle panel offers met fireflies only; a button recalls its firefly for its talk, closing sends it away.</summary>
        [Fact]
        public void CandleRecallsAMetFirefly()
        {
            HudTests.Play(ItemType.Candle);
            // Only Angry is met; Sad has no key, so its button must show "?" and stay disabled.
            StoryManager.DAO.DisplayedConversations.Add("firefly_angry");
            var fly = Fly<Firefly>(FireflyType.Angry);
            // With the candle held and the firefly already met, the firefly is expected to be
            // hidden until it is recalled.
            Assert.False(fly.gameObject.activeSelf);
            var buttons = new[] { FireflyType.Angry, FireflyType.Sad }.Select(type =>
            {
                var button = Scenes.Ui<FireflyButton>(GameHud.Instance._fireflyPanel, type.ToString());
                button._Type = type;
                button._Text = Scenes.Ui<Text>(button, "Label");
                button._Text.text = type.ToString();
                return button;
            }).ToArray();
            // 1.5 s after opening, the buttons have refreshed their labels and can be read.
            GameHud.Instance.OnCandleButton_Click();
            HudTests.Pass(1.5f);
            Assert.Equal(new[] { "Angry", "?" }, buttons.Select(b => b._Text.text));
            Assert.False(buttons[1].GetComponent<Button>().interactable);

            // Invoked directly with no Pass, so the checks just after see the recall before its
            // talk is read through.
            buttons[0].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Firefly_Angry", Story.LastConversationStarted);
            Assert.Equal(FireflyState.Hovering, fly.State);
            Assert.True(fly.gameObject.activeSelf);
            Assert.False(fly.GetComponentInChildren<InteractionTrigger>());
            // Pass reads the recall talk through, after which the firefly heads away.
            HudTests.Pass(0.5f);
            Assert.Equal(FireflyState.FlyingAway, fly.State);
            GameHud.Instance._fireflyPanel._CloseButton.onClick.Invoke();
            HudTests.Pass(1);
            Assert.False(fly.gameObject.activeSelf);
            Assert.True(Camera.main.GetComponent<DungeonCrawlerCamera>().enabled);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Shock blinks its halo, overwhelmed steps through its halos and particle colours, confused cross-fades halo pairs and lets the faded one go.</summary>
        [Fact]
        public void SpecialFirefliesShowTheirFeelings()
        {
            HudTests.Play();
            var shock = Fly<ShockFirefly>(FireflyType.Shock, 1);
            var overwhelmed = Fly<OverwhelmedFirefly>(FireflyType.Overwhelmed, 3);
            var confused = Fly<ConfusedFirefly>(FireflyType.Confused, 3);
            // Child index i works because Fly created the halos before any other child.
            Halo Halo(Firefly fly, int i) => fly.transform.GetChild(i).GetComponent<Halo>();
            bool[] Shown() => Enumerable.Range(0, 3).Select(i => overwhelmed.transform.GetChild(i).gameObject.activeSelf).ToArray();
            Assert.False(Halo(shock, 0).enabled);
            Assert.Equal(new[] { true, false, false }, Shown());
            Assert.Equal(new Color(0, 0, 0), overwhelmed.GetComponent<ParticleSystem>().main.startColor);
            HudTests.Pass(0.4f);
            // The first confused pair's sizes sum to 3.52 mid-fade, and the next pair sums to the
            // same later; a constant sum means size passes from one halo to the other. The sums
            // are checked to two decimals.
            Assert.Equal(3.52f, Halo(confused, 0).size + Halo(confused, 1).size, 2);
            HudTests.Pass(0.7f);
            // By 1.1 s the shock halo has blinked on, the overwhelmed firefly shows its second
            // halo with red-1 particles, and the confused firefly has moved on to halos 1 and 2.
            Assert.True(Halo(shock, 0).enabled);
            Assert.Equal(new[] { false, true, false }, Shown());
            Assert.Equal(new Color(1, 0, 0), overwhelmed.GetComponent<ParticleSystem>().main.startColor);
            Assert.Equal(3.52f, Halo(confused, 1).size + Halo(confused, 2).size, 2);
            // The halo that faded out of the first pair is left at size zero.
            Assert.Equal(0, Halo(confused, 0).size, 2);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

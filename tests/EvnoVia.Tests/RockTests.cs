/*
 * Tests for cracking rocks. Rock(index) builds a rock at At from named parts and links it to a
 * RockInteraction spot. Each test starts a session through HudTests.Play and may seed the
 * session's pool with collected rocks, placed crystals and played clips. It then walks the player
 * to At and checks which conversation started. The fact test also follows the cutscene over time,
 * checking the camera, the HUD, the pool and XP.
 */
using UnityEngine;
using Xunit;

namespace EvnoVia.Tests
{
    public class RockTests : GameTest
    {
        /// <summary>
        /// The spot where each rock stands and where the player walks to.
        /// </summary>
        static readonly Vector3 At = new Vector3(5, 0, 5);
        /// <summary>
        /// Expression-bodied, so each use reads the pool of the current session.
        /// </summary>
        static PlayerSessionDAO.PoolDAO Pool => ApplicationManager.Instance.PlayerSessionDAO.Pool;

        /// <summary>A rock at At holding its hidden crystal, a hammer prop, the cutscene's player and camera spots, and its interaction.</summary>
        static Rock Rock(int index)
        {
            var rock = Scenes.Root<Rock>("Rock" + index);
            rock._RockIndex = index;
            rock.transform.position = At;
            rock._Rock = Scenes.Part(rock, "Stone", true);
            rock._Gem = Scenes.Part(rock, "Gem");
            rock._Hammer = Scenes.Part(rock, "HammerProp", true);
            (rock._PlayerPosition = Scenes.Part(rock, "PlayerSpot").transform).position = At + new Vector3(0, 0, -1);
            (rock._CameraPosition = Scenes.Part(rock, "CameraSpot").transform).position = At + new Vector3(3, 2, -3);
            // The interaction spot links back to the rock; the theory uses its presence after the
            // walk to tell whether cracking was blocked.
            HudTests.Spot<RockInteraction>(rock)._Rock = rock;
            // A short pass so the new objects start before the player walks in.
            HudTests.Pass(0.1f);
            return rock;
        }

        /// <summary>The hammer cracks the rock in a cutscene: the crystal rises, the rock is collected with XP and the guide talks.</summary>
        [Fact]
        public void HammerCracksTheRockForItsCrystal()
        {
            var player = HudTests.Play(ItemType.Hammer);
            var rock = Rock(3);
            // Walking onto the rock starts "First Rock" and the cutscene. The camera and player
            // jump to their spots, the follow camera and home button are switched off, and the
            // hammer moves from the prop to the player.
            HudTests.Walk(At);
            Assert.True(StoryManager.Instance.IsConversationDisplayed("First Rock"));
            Assert.Equal(rock._CameraPosition.position, Camera.main.transform.position);
            Assert.Equal(rock._PlayerPosition.position, player.transform.position);
            Assert.False(Camera.main.GetComponent<DungeonCrawlerCamera>().enabled);
            Assert.False(GameHud.Instance._homeButton.gameObject.activeSelf);
            Assert.False(rock._Hammer.activeSelf);
            Assert.True(player._hammer.activeSelf);
            // After 2 s the crystal is shown and the stone is scaled to zero, but the rock is not
            // yet collected.
            HudTests.Pass(2);
            Assert.True(rock._Gem.activeSelf);
            Assert.Equal(Vector3.zero, rock._Rock.transform.localScale);
            Assert.Empty(Pool.CollectedRocks);

            // 5 s more ends the cutscene. Rock 3 is collected with 50 XP, the crackRock reward,
            // and the rock is hidden while the camera and home button return.
            HudTests.Pass(5);
            Assert.Equal(new[] { 3 }, Pool.CollectedRocks);
            Assert.Equal(50, ApplicationManager.Instance.PlayerSessionDAO.Player.Xp);
            Assert.True(StoryManager.Instance.IsConversationDisplayed("Rock Cracked"));
            // With only one rock collected, the last-rock talk is not started.
            Assert.False(StoryManager.Instance.IsConversationDisplayed("Last Rock"));
            Assert.False(rock.gameObject.activeSelf);
            Assert.True(Camera.main.GetComponent<DungeonCrawlerCamera>().enabled);
            Assert.True(GameHud.Instance._homeButton.gameObject.activeSelf);
            Assert.Contains(EngineHost.AnalyticsEvents, e => e.name == "Cracked rock");
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Rock 0 needs no hammer, others do; a crystal still carried (the SOS crystal in the pool is not it) or placed and unheard blocks cracking; the last rock has its own talk.</summary>
        [Theory]
        [InlineData(1, false, 0, 0, 0, "Missing Gadget: Hammer", true)]
        [InlineData(0, false, 0, 0, 0, "First Rock", false)]
        [InlineData(1, true, 1, 0, 0, "Carrying Crystal", true)]
        [InlineData(1, true, 1, 1, 0, "Unlistened Crystal", true)]
        [InlineData(1, true, 1, 1, 1, "Last Rock", false)]
        [InlineData(1, true, 1, 1, 1, "Carrying Crystal", true, 3)]
        public void CrackingRules(int index, bool hammer, int collected, int placed, int played, string talk, bool blocked, int firstPlaced = 7)
        {
            HudTests.Play(hammer ? new[] { ItemType.Hammer } : new ItemType[0]);
            // Once a rock has been collected, the first-rock talk is marked as already shown,
            // under a lowercase key.
            if (collected > 0)
                StoryManager.DAO.DisplayedConversations.Add("first rock");
            for (int i = 0; i < collected; i++)
                Pool.CollectedRocks.Add(7 + i);
            for (int i = 0; i < placed; i++)
                Pool.PlacedCrystals.Add(firstPlaced + i);
            for (int i = 0; i < played; i++)
                Pool.PlayedClips.Add("clip" + i);
            var rock = Rock(index);
            HudTests.Walk(At);
            Assert.Equal(talk, StoryManager.Instance.LastConversationStarted);
            // A remaining interaction means the walk did not lead to a crack.
            Assert.Equal(blocked, rock.GetComponentInChildren<RockInteraction>() != null);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

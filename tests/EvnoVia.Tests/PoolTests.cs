/*
 * Tests the crystal pool scene against the player's saved pool progress. Visit builds the shared
 * managers once, registers a hand-made pool scene with four crystals and a ripple surface, adds
 * collected rocks to the save, and loads the pool. It returns the conversation the pool opened.
 * Crystals appear only after EndTalk continues that conversation, each new one with a splash, and
 * the placements are written to the pool save that later visits read.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvnoVia.Tests
{
    using Game = EvnoVia.Pool.Game;

    public class PoolTests : GameTest
    {
        /// <summary>
        /// The pool part of the session save, which carries over from one visit to the next within
        /// a test.
        /// </summary>
        static PlayerSessionDAO.PoolDAO DAO => ApplicationManager.Instance.PlayerSessionDAO.Pool;
        /// <summary>
        /// The active state of the four crystals in child order, where index 3 is the SOS crystal.
        /// </summary>
        static bool[] Shown => Enumerable.Range(0, 4).Select(i => Game.Instance._Crystals.GetChild(i).gameObject.activeSelf).ToArray();
        /// <summary>
        /// The splash count on the ripple surface, which tells newly placed crystals from ones
        /// already there.
        /// </summary>
        static int Splashes => Game.Instance._Ripples.Splashes.Count;

        /// <summary>Collects the rocks, loads the pool (crystals 0-2, SOS crystal 3) after the island's managers; returns the conversation it starts.</summary>
        static string Visit(params int[] rocks)
        {
            // Setup runs only on the first visit of a test; later visits reuse the managers and
            // the registered scene.
            if (!ApplicationManager.Instance)
            {
                Scenes.Register();
                Scenes.Root<ApplicationManager>("ApplicationManager").enabled = false; // started on the island
                Scenes.Root<StoryManager>("StoryManager");
                Scenes.Activate();
                EngineHost.RegisterScene("pool", () =>
                {
                    Scenes.Root<Camera>("Main Camera").tag = "MainCamera";
                    Scenes.Root<VfxFactory>("VfxFactory")._arrVfxInfo = new[] { new VfxFactory.VfxInfo { id = VfxFactory.vfx_id_type.VFX_ID_HIT_LIGHT_C_AIR, prefab = Scenes.Prefab<ParticleSystem>("Vfx").gameObject } };
                    var game = Scenes.Root<Game>("Game");
                    game._Ripples = game.gameObject.AddComponent<RippleSharp>();
                    game._SplashSfx = game.gameObject.AddComponent<AudioSource>();
                    // 44100 samples at 44100 Hz make a one-second mono clip for the splash sound
                    // to play.
                    game._SplashSfx.clip = AudioClip.Create("splash", 44100, 1, 44100, false);
                    game._Crystals = Scenes.Part(game, "Crystals", true).transform;
                    for (int i = 0; i < 4; i++)
                        Scenes.Part(game._Crystals, "Crystal" + i, true).transform.position = new Vector3(i, 0, 5);
                    Scenes.Activate();
                });
            }
            foreach (int rock in rocks)
                DAO.CollectedRocks.Add(rock);
            SceneManager.LoadScene("pool");
            // Two frames at 30 fps let the scene start and its entry conversation begin.
            EngineHost.Run(2 / 30f);
            // Null when no conversation is running after loading.
            return StoryManager.Instance.IsConversationActive ? StoryManager.Instance.LastConversationStarted : null;
        }

        static void EndTalk()
        {
            StoryManager.Instance.Continue();
            // A frame after continuing lets the pool act on the conversation's end.
            EngineHost.Step();
        }

        [Fact]
        public void FirstVisitPlacesTheCollectedCrystalsWithSplashes()
        {
            // With rocks 0 and 2 collected, both crystals stay hidden during the first-visit talk,
            // then appear with two splashes.
            Assert.Equal("Enter Pool (First Time)", Visit(0, 2));
            Assert.Equal(LocationType.Pool, ApplicationManager.Instance.PlayerSessionDAO.Player.CurrentLocation);
            Assert.Equal(new[] { false, false, false, false }, Shown);
            EndTalk();
            Assert.Equal(new[] { true, false, true, false }, Shown);
            Assert.Equal(2, Splashes);
            Assert.True(Game.Instance._SplashSfx.isPlaying);
            Assert.Equal(new[] { 0, 2 }, DAO.PlacedCrystals.OrderBy(i => i));
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Placed crystals return quietly; a new rock outranks the SOS crystal, which needs a play per other crystal; a rock after the SOS crystal is placed too.</summary>
        [Fact]
        public void LaterVisitsPlaceNewCrystalsThenTheSosCrystal()
        {
            // With crystal 0 placed and two clips played, the SOS crystal is not yet offered. The
            // next visit opens no talk and shows crystal 0 without a splash.
            Visit(0);
            EndTalk();
            DAO.PlayedClips.Add("a");
            DAO.PlayedClips.Add("b");
            Assert.Null(Visit());
            Assert.Equal(new[] { true, false, false, false }, Shown);
            Assert.Equal(0, Splashes);

            // After a third play, new rock 1 is placed first, and the SOS crystal follows on the
            // visit after.
            DAO.PlayedClips.Add("c");
            Assert.Equal("Enter Pool (New Crystal)", Visit(1));
            EndTalk();
            Assert.Equal(new[] { true, true, false, false }, Shown);
            Assert.Equal(1, Splashes);

            Assert.Equal("SOS Crystal", Visit());
            EndTalk();
            Assert.Equal(new[] { true, true, false, true }, Shown);
            Assert.True(DAO.SosCrystalPlaced && Game.Instance.SosCrystalPlaced);
            // Once placed, the SOS crystal is not offered again, while a later rock still gets the
            // new-crystal talk and fills the last slot.
            Assert.Null(Visit());
            Assert.Equal("Enter Pool (New Crystal)", Visit(2));
            EndTalk();
            Assert.Equal(new[] { true, true, true, true }, Shown);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

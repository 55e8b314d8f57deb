using UnityEngine;
using Xunit;
using Surface = EvnoVia.FootstepSurface.footstep_surface_type;

namespace EvnoVia.Tests
{
    public class AudioTests : GameTest
    {
        AudioEventListener m_Listener;
        AudioSource m_Waterfall, m_Feet;
        FootstepSurface m_Ground;

        /// <summary>The island past its intro with the UI sound listener, a waterfall at 0.8 volume, ground, a two-texture terrain and the player's footsteps.</summary>
        Player Island()
        {
            Scenes.Register();
            Scenes.Island();
            Returning();
            m_Listener = Scenes.Root<AudioEventListener>("AudioEventListener");
            m_Waterfall = Scenes.Root<IslandAudioItem>("Waterfall").GetComponent<AudioSource>();
            // A value other than the default, so the test can see playing again restore this exact
            // volume rather than some reset value.
            m_Waterfall.volume = 0.8f;
            m_Ground = Scenes.Root<FootstepSurface>("Ground");
            m_Ground.tag = "Ground";
            // Radius 100 centred at y = -100 puts the sphere's top at y = 0, the terrain's height,
            // so a player lifted to y = 5 has no ground directly under it.
            m_Ground.gameObject.AddComponent<SphereCollider>().radius = 100;
            m_Ground.transform.position = new Vector3(0, -100, 0);
            var terrain = Scenes.Root<Terrain>("Terrain");
            terrain.transform.position = new Vector3(-50, 0, -50);
            terrain.terrainData = new TerrainData { size = new Vector3(100, 10, 100) };
            // A 2x2 alphamap with three layers, all zero except cell [1,1] at full weight on
            // texture 1, which the grass entry below claims; sand covers textures 0 and 2.
            var mix = new float[2, 2, 3];
            mix[1, 1, 1] = 1;
            terrain.terrainData.SetAlphamaps(0, 0, mix);
            var player = CharacterLookup.Instance.Player;
            // Deactivated while the footstep manager is added and filled in, so its Awake runs
            // only on reactivation, after every field is set.
            player.gameObject.SetActive(false);
            var feet = player.gameObject.AddComponent<FootstepAudioManager>();
            feet._terrainTextureInfoList.Add(new FootstepAudioManager.TerrainTextureInfo { indexArray = new[] { 0, 2 }, audioClip = new AudioClip { name = "sand" } });
            feet._terrainTextureInfoList.Add(new FootstepAudioManager.TerrainTextureInfo { indexArray = new[] { 1 }, audioClip = new AudioClip { name = "grass" } });
            feet._footstepWoodAudioClip = new AudioClip { name = "wood" };
            feet._footstepStoneAudioClip = new AudioClip { name = "stone" };
            feet._randomPitchRange = new Vector2(0.9f, 1.1f);
            feet._thirdPersonCharacter = player.GetComponent<ThirdPersonCharacter>();
            m_Feet = feet.GetComponent<AudioSource>();
            player.gameObject.SetActive(true);
            Scenes.Activate();
            // Three frames at the default 1/30 s: t goes 0, 1/30, 2/30, and the loop stops at 0.1,
            // which is past 0.1 minus half a frame.
            EngineHost.Run(0.1f);
            StoryManager.Instance.StopConversation();
            return player;
        }

        static string Sfx() => GameObject.Find("AudioController(Clone)").GetComponent<AudioSource>().clip.name;

        /// <summary>The home button clicks and hushes the island, a popup chimes, playing on restores each island sound's own volume; a disabled listener is silent.</summary>
        [Fact]
        public void UiSoundsAndIslandVolume()
        {
            Island();
            GameHud.Instance._homeButton.onClick.Invoke();
            Assert.Equal("sfx_button_click", Sfx());
            Assert.Equal(0, m_Waterfall.volume);
            YesNoPopup.Instance.Show("Quit?", "", null);
            Assert.Equal("sfx_popup_appear", Sfx());
            PlayerPrefs.SetInt("showIntro", 0);
            GameHud.Instance._splashScreen.OnPlayButton_Click();
            Assert.Equal("sfx_button_click", Sfx());
            Assert.Equal(0.8f, m_Waterfall.volume);
            m_Listener.enabled = false;
            YesNoPopup.Instance.Show("Quit?", "", null);
            Assert.Equal("sfx_button_click", Sfx());
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>A footstep sounds the ground's surface, wood, stone or the main terrain texture under the player, at a random pitch; none in the air.</summary>
        [Fact]
        public void FootstepsBySurface()
        {
            var player = Island();
            foreach (var (surface, clip) in new[] { (Surface.FOOTSTEP_SURFACE_WOOD, "wood"), (Surface.FOOTSTEP_SURFACE_STONE, "stone"), (Surface.FOOTSTEP_SURFACE_TERRAIN, "grass") })
            {
                m_Ground._footstepSurfaceType = surface;
                player.SendMessage("OnFootstepCb");
                Assert.Equal(clip, m_Feet.clip.name);
                Assert.True(m_Feet.isPlaying);
                Assert.InRange(m_Feet.pitch, 0.9f, 1.1f);
            }
            // Stopped first, so isPlaying below can only turn true from a new footstep.
            m_Feet.Stop();
            player.transform.position = new Vector3(0, 5, 0);
            EngineHost.Step();
            player.SendMessage("OnFootstepCb");
            Assert.False(m_Feet.isPlaying);
        }
    }
}

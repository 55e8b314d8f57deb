using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvnoVia.Tests
{
    public class IntroTests : GameTest
    {
        static void Load(string scene)
        {
            Scenes.Register();
            SceneManager.LoadScene(scene);
            EngineHost.Step();
        }

        static Oracle Guide => CharacterLookup.Instance.Guide;

        /// <summary>A first launch goes from the menu to the balloon intro, which turns showIntro off and flies on to the island after its 30 s.</summary>
        [Fact]
        public void BalloonIntroRunsOnceThenTheIsland()
        {
            Load("menu");
            EngineHost.Step();
            Assert.True(GameObject.Find("BalloonIntroManager"));
            Assert.Equal(0, PlayerPrefs.GetInt("showIntro", 1));
            EngineHost.Run(29);
            Assert.True(GameObject.Find("BalloonIntroManager"));
            EngineHost.Run(3);
            Assert.True(GameObject.Find("Game"));
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>A tap ends the balloon ride early; escape released there quits.</summary>
        [Fact]
        public void TapEndsBalloonIntroAndEscapeQuits()
        {
            Load("intro");
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step();
            Assert.True(EngineHost.QuitRequested);
            EngineHost.SetTouches(new Touch { phase = TouchPhase.Ended });
            EngineHost.Run(2);
            Assert.True(GameObject.Find("Game"));
        }

        /// <summary>With the HUD hidden the guide greets, walks from its landing point to the player, then starts the Introduction.</summary>
        [Fact]
        public void GuideGreetsAndWalksToPlayerForIntroduction()
        {
            Load("island");
            EngineHost.Run(1);
            Assert.Null(StoryManager.Instance.LastConversationStarted);
            Assert.Equal(new Vector3(0, 0, 6), Guide.transform.position);
            Assert.False(GameHud.Instance._homeButton.gameObject.activeSelf);
            EngineHost.Run(3.5f);
            Assert.Equal("Introduction", StoryManager.Instance.LastConversationStarted);
            Assert.True(StoryManager.Instance.IsConversationActive);
            Assert.True(Vector3.Distance(Guide.transform.position, new Vector3(0, 0, 2)) < 1.5f);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Ending the Introduction as a cheat (name = code, age 99) completes the intro, applies the code and sends the guide home.</summary>
        [Fact]
        public void IntroCompleteSendsGuideHomeAndAppliesCheat()
        {
            Load("island");
            EngineHost.Run(4.5f);
            var story = StoryManager.Instance;
            story.UserInput("IdThr");
            story.UserInput("99");
            story.Continue();
            story.PlayerResponse(0);
            for (int i = 0; i < 3; i++)
                story.Continue();
            Assert.False(story.IsConversationActive);
            Assert.True(StoryManager.DAO.IsIntroComplete);
            var save = ApplicationManager.Instance.PlayerSessionDAO;
            Assert.Equal(3, save.Player.Level);
            Assert.Equal(950, save.Player.Xp);
            Assert.Contains(ItemType.Hammer, story.Inventory);
            Assert.Contains("Rockpool", save.Map.DiscoveredPins);
            Assert.Empty(save.Pool.PlacedCrystals);
            EngineHost.Run(17);
            Assert.Equal("1", StoryManager.DAO.Variables["$arrivedAtHut"]);
            Assert.True(Vector3.Distance(Guide.transform.position, new Vector3(8, 0, 12)) < 1.5f);
            StoryManager.DAO.Variables["$age"] = "98";
            Assert.False(Cheats.ForceTools);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

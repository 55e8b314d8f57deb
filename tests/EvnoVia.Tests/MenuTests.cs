using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvnoVia.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>The menu of a player past the intro: its splash screen, shown at launch.</summary>
        static SplashScreen Menu()
        {
            PlayerPrefs.SetInt("showIntro", 0);
            Scenes.Register();
            SceneManager.LoadScene("menu");
            EngineHost.Step();
            return GameObject.Find("MenuManager").GetComponent<MenuManager>()._splashScreen;
        }

        static void Escape()
        {
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step();
        }

        /// <summary>Play on the splash slides the loading screen in with time frozen, loads the island, then slides it out.</summary>
        [Fact]
        public void PlayLoadsIslandBehindLoadingScreen()
        {
            var splash = Menu();
            Assert.True(splash.gameObject.activeSelf);
            splash.OnPlayButton_Click();
            var loading = LoadingScreen.Instance;
            Assert.True(loading._canvas.gameObject.activeSelf);
            Assert.Equal("Loading...", loading._loadingText.text);
            Assert.Equal(0, Time.timeScale);
            EngineHost.Run(1);
            Assert.True(GameObject.Find("Game"));
            Assert.False(splash);
            Assert.Equal(1, loading._loadingBarFill.fillAmount);
            EngineHost.Run(1);
            Assert.False(loading._canvas.gameObject.activeSelf);
            Assert.Equal(1, Time.timeScale);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Settings from the splash; once progress is deleted the confirmation closes back to the splash, whose play now goes to the intro.</summary>
        [Fact]
        public void AfterDeleteProgressPlayGoesToIntro()
        {
            var splash = Menu();
            var settings = splash._settingsScreen;
            splash.OnSettingsButton_Click();
            Assert.False(splash.gameObject.activeSelf);
            Assert.True(settings.gameObject.activeSelf);
            settings.DeleteProgress();
            Assert.Equal("Delete Progress", YesNoPopup.Instance._Title.text);
            YesNoPopup.Instance.Yes();
            Assert.False(YesNoPopup.Instance._Canvas.activeSelf);
            settings._ConfirmationScreen.GetComponent<ConfirmationPopup>().OnCloseButton_Click();
            Assert.True(splash.gameObject.activeSelf);
            Assert.False(settings.gameObject.activeSelf || settings._ConfirmationScreen.activeSelf);
            splash.OnPlayButton_Click();
            EngineHost.Run(1);
            Assert.True(GameObject.Find("BalloonIntroManager"));
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Escape: settings go back, the launch splash quits; on the island's pause splash it resumes without its key-up quitting, which a bare escape does.</summary>
        [Fact]
        public void EscapeGoesBackQuitsOrResumes()
        {
            var splash = Menu();
            splash.OnSettingsButton_Click();
            Escape();
            Assert.True(splash.gameObject.activeSelf);
            Assert.False(EngineHost.QuitRequested);
            Escape();
            Assert.True(EngineHost.QuitRequested);
            EngineHost.QuitRequested = false;
            SceneManager.LoadScene("island");
            EngineHost.Run(0.1f);
            var hud = GameHud.Instance;
            hud.OnHomeButton_Click();
            Assert.Equal(0, Time.timeScale);
            Escape();
            Assert.False(hud._splashScreen.gameObject.activeSelf);
            Assert.Equal(1, Time.timeScale);
            Assert.False(EngineHost.QuitRequested);
            Escape();
            Assert.True(EngineHost.QuitRequested);
        }
    }
}

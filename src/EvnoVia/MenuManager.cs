/*
 * Sets the app's startup route using the PlayerPrefs key showIntro, which defaults to 1. At launch
 * it loads the intro scene directly or shows the splash screen. When the splash play message
 * arrives, it opens the loading screen for either the intro or the island scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvnoVia {
    public class MenuManager : MonoBehaviour {
        [SerializeField]
        public SplashScreen _splashScreen;

        public void OnSplashScreenPlayButtonClicked() {
            // If the key has never been written, it reads as 1, so the intro is chosen.
            if (PlayerPrefs.GetInt("showIntro", 1) == 1) {
                LoadingScreen.Instance.Show("intro", "");
            }
            else {
                LoadingScreen.Instance.Show("island", "");
            }
        }

        void Awake() {
            // Keeps the screen from dimming or sleeping while the app runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            TouchScreenKeyboard.hideInput = true;

            if (PlayerPrefs.GetInt("showIntro", 1) == 1) {
                SceneManager.LoadScene("intro");
            }
            else {
                _splashScreen.Show(true);
            }
        }

        void OnEnable() {
            // Subscribed only while enabled and removed in OnDisable, so no handler is left on a
            // disabled manager.
            Messenger.AddListener(SplashScreen.ON_SPLASH_SCREEN_PLAY_BUTTON_CLICKED, OnSplashScreenPlayButtonClicked);
        }

        void OnDisable() {
            Messenger.RemoveListener(SplashScreen.ON_SPLASH_SCREEN_PLAY_BUTTON_CLICKED, OnSplashScreenPlayButtonClicked);
        }
    }
}

/*
 * Runs the splash screen. Its play button broadcasts a message that MenuManager turns into a scene
 * load, and its settings button swaps this screen for the settings panel. Escape quits the app
 * when the screen was shown at launch, and otherwise acts as Play.
 */
using EvnoVia;
using UnityEngine;

namespace EvnoVia {
    public class SplashScreen : MonoBehaviour {
        [SerializeField]
        public SettingsScreen _settingsScreen;

        /// <summary>
        /// MenuManager subscribes to this message name to start loading a scene.
        /// </summary>
        public static string ON_SPLASH_SCREEN_PLAY_BUTTON_CLICKED = "OnSplashScreenPlayButtonClicked";

        /// <summary>
        /// Set only through Show. If the screen is activated any other way, it stays false and
        /// Escape triggers Play.
        /// </summary>
        bool openedAtLoad;
        public void Show(bool openedFromLaunch) {
            openedAtLoad = openedFromLaunch;
            gameObject.SetActive(true);
        }

        public void OnPlayButton_Click() {
            Play();
        }

        public void OnSettingsButton_Click() {
            ShowSettings();
        }

        private void OnGUI() {
            if (EscapeKeyHandler.HandleEscapeKeyDown()) {
                // When shown at launch, the escape key quits the application.
                if (openedAtLoad) {
                    Debug.Log("Application Quit");
                    Application.Quit();
                } else {
                    // When the screen was not shown at launch, Escape behaves like the play
                    // button.
                    Play();
                }
                EscapeKeyHandler.HandleEscapeKeyDownConsumed();
            }
        }

        private void Play() {
            Messenger.Invoke(ON_SPLASH_SCREEN_PLAY_BUTTON_CLICKED);
            Messenger.Invoke("OnUiButtonClicked");
        }

        private void ShowSettings() {
            // Hides this screen before showing settings, so only one of the two panels is visible.
            gameObject.SetActive(false);
            _settingsScreen.gameObject.SetActive(true);
            Messenger.Invoke("OnUiButtonClicked");
        }
    }
}

/*
 * Runs the settings panel, which swaps with the splash screen. Escape or Back returns to the
 * splash screen. Deleting progress first asks for confirmation in the yes/no popup. Only a yes
 * answer clears scheduled notifications, all PlayerPrefs and the session save file, then loads the
 * session again.
 */
using System.IO;
using UnityEngine;

namespace EvnoVia {
    public class SettingsScreen : MonoBehaviour {
        [SerializeField]
        public SplashScreen _SplashScreen;

        [SerializeField]
        public GameObject _ConfirmationScreen;

        public void Back() {
            gameObject.SetActive(false);
            _SplashScreen.gameObject.SetActive(true);
            Messenger.Invoke("OnUiButtonClicked");
        }

        /// <summary>
        /// The deletion runs later in ConfirmCallback, and only if the user answers yes.
        /// </summary>
        public void DeleteProgress() {
            Singleton<YesNoPopup>.Instance.Show(
                "Delete Progress", 
                "Are you sure you want to delete your progress?", 
                ConfirmCallback
            );
        }

        private void OnGUI() {
            if (EscapeKeyHandler.HandleEscapeKeyDown()) {
                Back();
                EscapeKeyHandler.HandleEscapeKeyDownConsumed();
            }
        }

        private void ConfirmCallback(bool result) {
            // A no answer, including Escape on the popup, leaves everything unchanged.
            if (result) {
                _ConfirmationScreen?.SetActive(true);
                Singleton<NotificationManager>.Instance?.CancelAllNotifications();
                PlayerPrefs.DeleteAll();

                // The file is deleted only if it exists, so there is nothing to delete on a fresh
                // install.
                if (File.Exists(PlayerSessionDAO.DataPath)) {
                    File.Delete(PlayerSessionDAO.DataPath);
                }
                // The session is loaded again after its file is removed, so in-memory data is
                // refreshed from the cleared storage.
                Singleton<ApplicationManager>.Instance?.PlayerSessionDAO.Load();
            }
        }
    }
}

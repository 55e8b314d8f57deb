/*
 * Shows the balloon intro until its timer runs out or a touch ends. It then asks the loading
 * screen to show the island scene, and it quits the application when the escape key is released.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvnoVia
{
    public class BalloonIntroManager : MonoBehaviour
    {
        private void Awake()
        {
            // Short circuit intro
            PlayerPrefs.SetInt("showIntro", 0);
            // The flag is saved at once so it persists even if the app closes during the intro.
            PlayerPrefs.Save();
            Debug.Log("showIntro = " + PlayerPrefs.GetInt("showIntro"));
            
            // Start the intro timer
            Invoke(nameof(OnIntroEnd), _introDuration);
            LoadingScreen.Instance.Hide();
        }

        private void Update()
        {
            if (TouchInput.GetStatus().State == TouchState.Ended)
            {
                OnIntroEnd();
            }
        }

        private void OnIntroEnd()
        {
            LoadingScreen.Instance.Show("island", "");
            // Disabling the component stops Update and OnGUI, so a later touch does not call Show
            // again.
            enabled = false;
        }

        private void OnGUI()
        {
            if (EscapeKeyHandler.HandleEscapeKeyUp())
            {
                Debug.Log("Application Quit");
                Application.Quit();
            }
        }

        #region Fields
        [SerializeField] public float _introDuration = 30.0f;
        #endregion 
    }
}

/*
 * Scene bootstrap. Awake makes sure an AudioController exists and hides the loading screen. Start
 * gives the player control, then either plays the oracle intro or, once the intro is complete,
 * moves the player to the cave or pool exit waypoint for the stored location. The location is
 * reset to None on every start, so an exit conversation runs only once per return.
 */
using UnityEngine;

namespace EvnoVia {
    public class Game : MonoBehaviour {
        [SerializeField]
        public OracleIntroAnimation _oracleIntroAnimation;
        [SerializeField]
        public AudioController _audioControllerPrefab;

        [SerializeField]
        public Transform _caveOutWP;
        [SerializeField]
        public Transform _poolOutWP;

        void Awake() {
            // Looks the object up by its clone name, so an existing instantiated copy stops a
            // second one from being made.
            if (GameObject.Find("AudioController(Clone)") == null) {
                Instantiate(_audioControllerPrefab);
            }

            LoadingScreen.Instance.Hide();
        }

        void Start() {
            Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled(true);

            if (StoryManager.DAO.IsIntroComplete) {
                if (Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Player.CurrentLocation == LocationType.Cave) {
                    Singleton<StoryManager>.Instance.StartConversation("Exit Cave");
                    Singleton<CharacterLookup>.Instance.Player.TeleportTo(_caveOutWP);
                } else if (Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Player.CurrentLocation == LocationType.Pool) {
                    Singleton<StoryManager>.Instance.StartConversation("Exit Pool");
                    Singleton<CharacterLookup>.Instance.Player.TeleportTo(_poolOutWP);
                }
            } else {
                _oracleIntroAnimation.Play();
            }

            // Cleared even when no exit branch ran.
            Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Player.CurrentLocation = LocationType.None;
        }

        private void OnGUI() {
            // Quits the application when Escape is released.
            if (EscapeKeyHandler.HandleEscapeKeyUp()) {
                Debug.Log("Application Quit");
                Application.Quit();
            }
        }
    }
}

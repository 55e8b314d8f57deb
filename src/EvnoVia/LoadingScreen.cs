/*
 * Shows a full-screen loading overlay and loads a scene in the background. Instance creates the
 * overlay from a Resources prefab on first use, and Awake keeps that one copy across scene loads.
 * Show pauses game time, slides the background in and waits for the tween to end, then loads the
 * scene asynchronously while driving the fill bar. Hide slides the background out, then
 * deactivates the canvas and restores time.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

namespace EvnoVia {
    public class LoadingScreen : MonoBehaviour {

        [SerializeField]
        public Canvas _canvas;

        [SerializeField]
        public Image _bgImage;

        [SerializeField]
        public Image _loadingBarFill;

        [SerializeField]
        public Text _loadingText;

        /// <summary>
        /// Recorded in Awake. Show snaps back to this position before each slide, so repeated shows
        /// start from the same place.
        /// </summary>
        private Vector2 m_bgImagePositionInit = Vector2.zero;

        private string m_sceneName = "";

        private AsyncOperation m_loadLevelAsyncOp;


        public static LoadingScreen Instance {
            get {
                if (m_instance == null) {
                    m_instance = Instantiate(Resources.Load<LoadingScreen>("prefabs/LoadingScreen"));
                }
                return m_instance;
            }
        }
        private static LoadingScreen m_instance;


        public void Show(string sceneName, string message = "") {
            m_sceneName = sceneName;

            if (string.IsNullOrEmpty(message)) {
                _loadingText.text = "Loading...";
            }
            else {
                _loadingText.text = message;
            }

            _canvas.gameObject.SetActive(true);
            _loadingBarFill.fillAmount = 0;
            // Pauses scaled time. The tweens use ignoretimescale, and coroutines that yield null
            // keep running, so the overlay still animates.
            Time.timeScale = 0;

            // Cancels any pending show or hide wait, so that only the newest one continues.
            StopAllCoroutines();

            if (iTween.Count(_bgImage.gameObject) > 0) {
                iTween.Stop(_bgImage.gameObject);
            }

            _bgImage.rectTransform.anchoredPosition = m_bgImagePositionInit;
            // MoveBy is relative, and the distance scales with the canvas: a scaleFactor of 2
            // moves the background 130 units.
            iTween.MoveBy
            (
                _bgImage.gameObject,
                iTween.Hash(
                    "y"                 , 65.0f * _canvas.scaleFactor,
                    "time"              , 0.5f,
                    "ignoretimescale"   , true,
                    "easetype"          , iTween.EaseType.easeOutBack
                )
            );
            StartCoroutine(CheckShowCompletedCo());
        }

        public void Hide() {
            if(!_canvas.gameObject.activeSelf)
            {
                return;
            }

            iTween.MoveBy
            (
                _bgImage.gameObject,
                iTween.Hash(
                    "y"                 , -65.0f * _canvas.scaleFactor,
                    "time"              , 0.5f,
                    "ignoretimescale"   , true,
                    "easetype"          , iTween.EaseType.easeInBack
                )
            );
            StartCoroutine(CheckHideCompletedCo());
        }


        // Use this for initialization
        void Awake() {
            // The start position is read before the duplicate check, so it is also read on copies
            // that are about to be destroyed. The first instance survives scene loads, and any
            // later one destroys itself.
            m_bgImagePositionInit = _bgImage.rectTransform.anchoredPosition;

            if (m_instance == null) {
                m_instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else {
                Destroy(gameObject);
            }
        }

        IEnumerator CheckShowCompletedCo() {
            while (iTween.Count(_bgImage.gameObject) > 0) {
                yield return null;
            }

            // The load starts only after the slide-in tween has finished.
            m_loadLevelAsyncOp = SceneManager.LoadSceneAsync(m_sceneName);
            // With activation held back, Unity stops reported progress at 0.9 until activation is
            // allowed.
            m_loadLevelAsyncOp.allowSceneActivation = false;

            while (m_loadLevelAsyncOp != null) {
                // The bar follows the raw progress from 0 to 0.9, then jumps to 1 when the scene
                // is released.
                _loadingBarFill.fillAmount = m_loadLevelAsyncOp.progress;

                if (m_loadLevelAsyncOp.progress >= 0.9f) {
                    _loadingBarFill.fillAmount = 1;
                    m_loadLevelAsyncOp.allowSceneActivation = true;
                    // Clearing the operation ends the loop after activation has been allowed.
                    m_loadLevelAsyncOp = null;
                }

                yield return null;
            }
        }

        IEnumerator CheckHideCompletedCo() {
            while (iTween.Count(_bgImage.gameObject) > 0) {
                yield return null;
            }

            _canvas.gameObject.SetActive(false);
            // Restores normal time only after the slide-out tween has finished.
            Time.timeScale = 1;
        }
    }
}

/*
 * Lets the player open the bookshelf panel by interacting with this object while the panel is
 * hidden. Activation runs a coroutine. The coroutine locks the first-person view onto this
 * transform, zooms the main camera, shows the panel and starts the "Bookshelf" conversation. It
 * polls the panel state each frame until the panel leaves Shown, then unlocks the player and zooms
 * back to the field of view saved before the zoom.
 */
using System.Collections;
using EvnoVia;
using UnityEngine;

namespace EvnoVia.Cave
{
    public class BookshelfInteraction : Interaction
    {
        /// <summary>
        /// The player checks this before activating, so taps while the panel is showing, shown or
        /// hiding do nothing.
        /// </summary>
        public override bool Valid
        {
            get
            {
                return _Bookshelf.AnimationState == AnimatedPanelState.Hidden;
            }
        }

        public override void Activate()
        {
            base.Activate();
            StartCoroutine(CoShowBookshelf());
        }

        private IEnumerator CoShowBookshelf()
        {
            // Move camera focus to bookshelf & lock first person controls
            Singleton<FirstPersonPlayer>.Instance.Lock(transform);

            // Zoom FoV
            float OriginalFov = Camera.main.fieldOfView;
            yield return CoZoomCamera(_CameraFov);

            // Display bookshelf and wait for activation to end
            _Bookshelf.Show();
            Messenger.Invoke("OnUiPanelDisplayed");
            while (_Bookshelf.AnimationState == AnimatedPanelState.Showing)
                yield return null;

            Singleton<StoryManager>.Instance.StartConversation("Bookshelf");

            // Wait for a UI message, eg, back button clicked
            while (_Bookshelf.AnimationState == AnimatedPanelState.Shown)
                yield return null;
            
            // Release camera focus & unlock first person controls
            Singleton<FirstPersonPlayer>.Instance.Unlock();

            // Restore FoV
            yield return CoZoomCamera(OriginalFov);
        }

        private IEnumerator CoZoomCamera(float targetFov)
        {
            float StartFov = Camera.main.fieldOfView;
            // The zoom interpolates linearly: 60 to 90 over 1 s gives 75 at 0.5 s. The loop stops
            // short of the end, so the last line sets the exact target.
            for (float Timer = 0.0f; Timer < _ZoomDuration; Timer += Time.deltaTime)
            {
                Camera.main.fieldOfView = Mathf.Lerp(StartFov, targetFov, (Timer / _ZoomDuration));
                yield return null;
            }
            Camera.main.fieldOfView = targetFov;
        }

        [SerializeField]
        [Range(1, 180)]
        private float _CameraFov = 90.0f;

        [SerializeField]
        public Bookshelf _Bookshelf;
        [SerializeField]
        public float _ZoomDuration = 1.0f;
    }
}

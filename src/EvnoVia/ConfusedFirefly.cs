/*
 * Firefly variant that cross-fades its halos in a ring: an endless iTween ping-pong value makes
 * one halo shrink while the next one grows. Each time a loop completes, both halo indices move on
 * by one and the direction flag flips. The update and completion callbacks share
 * m_currentHaloIndex, m_nextHaloIndex and m_isValueRising, and iTween calls them by name on this
 * game object.
 */
using UnityEngine;

namespace EvnoVia {
    public class ConfusedFirefly : Firefly {
        [SerializeField]
        public float _haloSize = 3.52f;
        [SerializeField]
        public float _changeDuration = 1f;

        private int m_currentHaloIndex = 0;
        private int m_nextHaloIndex = 1;
        private bool m_isValueRising = true;

        protected void Awake() {
            // Registers the firefly in Firefly.AllFireflies; this Awake hides the base one, so
            // without this call the firefly is never listed.
            base.Awake();

            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", _changeDuration,
                                                   "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuad,
                                                   "onupdatetarget", gameObject, "onupdate", "OnUpdateValueToCb",
                                                   "oncompletetarget", gameObject, "oncomplete", "OnCompleteValueToCb"));
        }

        /// <summary>
        /// The current halo shrinks while the next grows; the ping-pong value falls on every other
        /// loop, so it is turned round then.
        /// </summary>
        private void OnUpdateValueToCb(float value) {
            // On a falling pass the value runs from 1 to 0, so 1 - value keeps growth rising; e.g.
            // falling value 0.75 gives growth 0.25, current size 2.64 and next size 0.88 with
            // _haloSize 3.52.
            float growth = m_isValueRising ? value : 1 - value;
            Component currentHalo = _arrHalo[m_currentHaloIndex].GetComponent("Halo");
            currentHalo.GetType().GetProperty("size").SetValue(currentHalo, (1 - growth) * _haloSize, null);
            Component nextHalo = _arrHalo[m_nextHaloIndex].GetComponent("Halo");
            nextHalo.GetType().GetProperty("size").SetValue(nextHalo, growth * _haloSize, null);
        }

        private void OnCompleteValueToCb() {
            m_currentHaloIndex = m_nextHaloIndex;
            m_nextHaloIndex++;
            // Wraps so the last halo hands over to the first.
            if (m_nextHaloIndex >= _arrHalo.Length) {
                m_nextHaloIndex = 0;
            }
            m_isValueRising = !m_isValueRising;
        }
    }
}

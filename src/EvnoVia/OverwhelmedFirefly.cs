/*
 * Firefly variant that cycles through its halos forever, showing one every _flashDuration seconds
 * and tinting its ParticleSystem with that halo's HaloColor.
 */
using System.Collections;
using UnityEngine;

namespace EvnoVia {
    public class OverwhelmedFirefly : Firefly {
        [SerializeField]
        public float _flashDuration = 1f;

        private int m_flashHaloIndex = 0;

        protected void Awake() {
            base.Awake();
            StartCoroutine(UpdateCo());
        }

        private IEnumerator UpdateCo() {
            // Needs a ParticleSystem on this object and a HaloColor on each halo.
            var vfx = GetComponent<ParticleSystem>();

            while (true) {
                _arrHalo[m_flashHaloIndex].SetActive(true);

                var main = vfx.main;
                main.startColor = _arrHalo[m_flashHaloIndex].GetComponent<HaloColor>().CColor;

                // Hides the halo shown before; at index 0 that is the last one, so three halos
                // show in the order 0, 1, 2, 0.
                if (m_flashHaloIndex == 0) {
                    _arrHalo[_arrHalo.Length - 1].SetActive(false);
                } else {
                    _arrHalo[m_flashHaloIndex - 1].SetActive(false);
                }

                m_flashHaloIndex++;
                if (m_flashHaloIndex >= _arrHalo.Length) {
                    m_flashHaloIndex = 0;
                }

                yield return new WaitForSeconds(_flashDuration);
            }
        }
    }
}

/*
 * Firefly variant that blinks its first halo on and off every _flashDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvnoVia {
    public class ShockFirefly : Firefly {
        [SerializeField]
        public float _flashDuration = 1f;

        private bool m_isHaloEnabled = true;

        protected void Awake() {
            base.Awake();
            StartCoroutine(UpdateCo());
        }

        private IEnumerator UpdateCo() {
            while (true) {
                // Finds the Halo component by type name and toggles it through reflection; the
                // flag starts true, so the first pass turns the halo off.
                Component halo = _arrHalo[0].GetComponent("Halo");
                halo.GetType().GetProperty("enabled").SetValue(halo, !m_isHaloEnabled, null);
                m_isHaloEnabled = !m_isHaloEnabled;

                yield return new WaitForSeconds(_flashDuration);
            }
        }
    }
}

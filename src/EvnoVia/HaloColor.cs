/*
 * Holds an inspector colour for a halo; OverwhelmedFirefly tints its particles with it.
 */
using UnityEngine;

namespace EvnoVia {
    public class HaloColor : MonoBehaviour {
        [SerializeField]
        public Color _color = Color.white;

        public Color CColor {
            get { return _color; }
        }
    }
}

/*
 * Tags a game object with the kind of surface it is, set in the inspector and read through
 * FootstepSurfaceType; objects left unset report FOOTSTEP_SURFACE_NONE.
 */
using UnityEngine;


namespace EvnoVia {
    public class FootstepSurface : MonoBehaviour {
        public enum footstep_surface_type {
            FOOTSTEP_SURFACE_TERRAIN,
            FOOTSTEP_SURFACE_STONE,
            FOOTSTEP_SURFACE_WOOD,
            FOOTSTEP_SURFACE_NONE
        }

        [SerializeField]
        public footstep_surface_type _footstepSurfaceType = footstep_surface_type.FOOTSTEP_SURFACE_NONE;

        public footstep_surface_type FootstepSurfaceType {
            get { return _footstepSurfaceType; }
        }
    }
}

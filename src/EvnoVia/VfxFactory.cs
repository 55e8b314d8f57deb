/*
 * Creates particle effects by id from a static id-to-prefab dictionary, which Awake fills from the
 * inspector array. Because of this, the static CreateVfx works from any code once a factory has
 * awoken. CreateVfx instantiates the prefab, sets an optional parent and the position, then plays
 * its particle system. OnDestroy empties the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvnoVia
{
    public class VfxFactory : MonoBehaviour
    {
        public enum vfx_id_type
        {
            VFX_ID_NONE,
            VFX_ID_HIT_LIGHT_C_AIR,
            VFX_ID_CIRCULAR_LIGHT_WALL,
            VFX_ID_SMOKE_PUFFS_ALT,
            VFX_ID_EXPLOSION_SOFT_EDGE_AIR_GREEN,
        }

        [System.Serializable]
        public class VfxInfo
        {
            public vfx_id_type id;
            public GameObject prefab;
        }

        [SerializeField]
        public VfxInfo[] _arrVfxInfo;

        public static void CreateVfx(vfx_id_type vfxId, Vector3 position, Transform parent)
        {
            // Instantiate the prefab game object.
            GameObject newVfxObj = Instantiate(m_vfxInfoLibrary[vfxId]);

            // Move the effect object under the given parent (if any).
            if (parent != null)
            {
                // Reparenting this way keeps the world position, and the next step then sets that
                // world position directly.
                newVfxObj.transform.parent = parent;
            }

            // Move the effect object to the given location.
            newVfxObj.transform.position = position;

            // Start playing the VFX.
            var particleSystem = newVfxObj.GetComponent<ParticleSystem>();
            // The prefab's root object must carry a ParticleSystem for this call to have one to
            // play.
            particleSystem.Play();
        }

        private void Awake()
        {
            foreach (var vfxInfo in _arrVfxInfo)
            {
                // Dictionary.Add throws on a duplicate id, including when a second factory awakes
                // while the entries from an earlier one remain.
                m_vfxInfoLibrary.Add(vfxInfo.id, vfxInfo.prefab);
            }
        }

        private void OnDestroy()
        {
            m_vfxInfoLibrary.Clear();
        }

        /// <summary>
        /// The dictionary is static, so all factory instances share it.
        /// </summary>
        private static Dictionary<vfx_id_type, GameObject> m_vfxInfoLibrary = new Dictionary<vfx_id_type, GameObject>();
    } // end class
}

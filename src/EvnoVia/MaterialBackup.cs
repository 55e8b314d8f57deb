/*
 * Records a mesh renderer's materials when the object awakes, so they can be restored after other
 * materials have been swapped in through SetMaterials.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvnoVia
{
    [RequireComponent(typeof(MeshRenderer))]
    public class MaterialBackup : MonoBehaviour
    {
        public void SetMaterials(Material[] materials)
        {
            GetComponent<MeshRenderer>().materials = materials;
        }

        public void ResetMaterials()
        {
            GetComponent<MeshRenderer>().materials = m_materialList.ToArray();
        }

        private void Awake()
        {
            Material[] arrMaterial = GetComponent<MeshRenderer>().materials;
            // The list is filled from whatever the renderer holds at Awake, so that set is what
            // ResetMaterials restores.
            m_materialList = new List<Material>(arrMaterial);
        }

        private List<Material> m_materialList;
    }
}

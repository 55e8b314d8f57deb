/*
 * Camera that trails a target transform at _distanceToPlayer back along its own forward axis, can
 * freeze single axes, and switches models that block the view to a transparent material. Each
 * physics step it smooth-damps toward the target and checks occlusion; LateUpdate checks occlusion
 * again every frame. The occlusion check keeps last frame's MaterialBackup list, so it only
 * changes the materials of models that start or stop blocking. SaveTransform and RestoreTransform
 * let another script take over the camera and put it back, as Firefly does during a catch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

namespace EvnoVia {
    public class DungeonCrawlerCamera : MonoBehaviour {
        [Header("Follow Position")]
        [SerializeField]
        public float _smoothTime = 0.08f;
        [SerializeField]
        public Transform _transform;
        [SerializeField]
        public bool _isLockX;
        [SerializeField]
        public bool _isLockY;
        [SerializeField]
        public bool _isLockZ;

        [Header("Transparent Camera")]
        [SerializeField]
        public float _radius = 1;
        [SerializeField]
        public float _distanceToPlayer = 5;
        [SerializeField]
        public Material _transparentMaterial;

        /// <summary>
        /// Models now drawn with _transparentMaterial; each check replaces this list so the next
        /// check can compare against it.
        /// </summary>
        private List<MaterialBackup> m_lastFrameTransparentModelList = new List<MaterialBackup>();

        public Transform FollowTransform {
            get { return _transform; }
        }

        public Vector3 SavedPosition {
            get; private set;
        }

        public Quaternion SavedRotation {
            get; private set;
        }

        public void SaveTransform() {
            SavedPosition = transform.position;
            SavedRotation = transform.rotation;
        }

        public void RestoreTransform() {
            transform.position = SavedPosition;
            transform.rotation = SavedRotation;
        }

        private void FollowPosition() {
            Vector3 transformP = transform.position;
            if (!_isLockX) {
                transformP.x = _transform.position.x;
            }
            if (!_isLockY) {
                transformP.y = _transform.position.y;
            }
            if (!_isLockZ) {
                transformP.z = _transform.position.z;
            }
            // Example: target at (0,0,0), camera forward (0,0,1) and distance 5 give a goal point
            // of (0,0,-5).
            transformP -= transform.forward * _distanceToPlayer;

            // Velocity starts at zero on every call and is not kept, so each step damps from rest
            // toward the goal over _smoothTime.
            Vector3 tmpVector = Vector3.zero;
            transform.position = Vector3.SmoothDamp(transform.position, transformP, ref tmpVector, _smoothTime);
        }

        private void CheckGeometryOcclusion() {
            List<MaterialBackup> currentFrameTransparentModelList = new List<MaterialBackup>();

            // check geometry occlusion - camera to character
            var ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);

            // Casts a sphere of _radius along Camera.main's view with no length limit. Only hits
            // that carry a MaterialBackup and lie within _distanceToPlayer - 0.5 count, e.g. 4.5
            // for the default 5.
            var hits = Physics.SphereCastAll(ray, _radius);
            if (hits.Length > 0) {
                for (int i = 0; i < hits.Length; ++i) {
                    var hit = hits[i];
                    if (hit.collider.gameObject.GetComponent<MaterialBackup>() != null && hit.distance <= _distanceToPlayer - 0.5f) {
                        currentFrameTransparentModelList.Add(hit.collider.gameObject.GetComponent<MaterialBackup>());
                    }
                }
            }

            // apply transparent shader for new occluded objects
            foreach (var model in currentFrameTransparentModelList) {
                if (!m_lastFrameTransparentModelList.Contains(model)) {
                    model.SetMaterials(new Material[] { _transparentMaterial });
                }
            }

            // restore shader for objects no longer occluded 
            foreach (var model in m_lastFrameTransparentModelList) {
                if (!currentFrameTransparentModelList.Contains(model)) {
                    model.ResetMaterials();
                }
            }

            // The new list becomes the baseline for the next check.
            m_lastFrameTransparentModelList = currentFrameTransparentModelList;
        }

        /// <summary>
        /// Snaps straight to the offset position so the first smooth-damp does not start far away;
        /// unlike FollowPosition it ignores the axis locks.
        /// </summary>
        private void Start() {
            Vector3 transformP = transform.position;
            transformP.x = _transform.position.x;
            transformP.y = _transform.position.y;
            transformP.z = _transform.position.z;
            transformP -= transform.forward * _distanceToPlayer;
            transform.position = transformP;
        }

        /// <summary>
        /// Movement runs at the physics rate, and occlusion is checked in both update loops.
        /// </summary>
        private void FixedUpdate() {
            FollowPosition();
            CheckGeometryOcclusion();
        }

        private void LateUpdate() {
            CheckGeometryOcclusion();
        }
    }
}

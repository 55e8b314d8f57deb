// Stand-in for the Unity engine, written from what src/ calls: a pinhole camera over the host's
// screen size.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Enabled = new List<Camera>();

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => s_Enabled.Find(c => c && c.tag == "MainCamera");

        /// <summary>Vertical, in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;

        float TanHalfFov => (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        static float Aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float x = Vector3.Dot(d, transform.right), y = Vector3.Dot(d, transform.up), z = Vector3.Dot(d, transform.forward);
            return new Vector3(0.5f + 0.5f * x / (z * TanHalfFov * Aspect), 0.5f + 0.5f * y / (z * TanHalfFov), z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        /// <summary>A ray from the camera's position through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Vector3 direction = transform.forward
                              + transform.right * ((v.x * 2 - 1) * TanHalfFov * Aspect)
                              + transform.up * ((v.y * 2 - 1) * TanHalfFov);
            // Unity starts this ray on the near clip plane, not at the camera's position as this
            // stub does.
            return new Ray(transform.position, direction.normalized);
        }

        void OnEnable() => s_Enabled.Add(this);
        void OnDisable() => s_Enabled.Remove(this);
    }
}

// Stand-in for the Unity engine, written from what src/ calls: plain physics with sphere colliders, trigger/collision messages and ray casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A sphere around the transform; the base size is a unit sphere scaled by the transform.</summary>
    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Vector3 Center => transform.position;
        /// <summary>
        /// Any collider other than a sphere or capsule is a sphere of radius 0.5 times the largest
        /// lossy scale axis here, while Unity uses the collider's real shape.
        /// </summary>
        internal virtual float Radius => 0.5f * Scale;
        internal float Scale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 Center => transform.TransformPoint(center);
        internal override float Radius => radius * Scale;
    }

    /// <summary>Treated as a sphere of its radius around its center.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 Center => transform.TransformPoint(center);
        internal override float Radius => radius * Scale;
    }

    public class PhysicMaterial : Object { }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    /// <summary>Keeps its values; nothing integrates them.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// The force is ignored here, while Unity applies it to the body in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) { }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5
        };

        /// <summary>Built-in layers keep Unity's numbers; any other name gets the next free number from 8 on, stable for the process.</summary>
        public static int NameToLayer(string layerName)
        {
            if (!s_Layers.TryGetValue(layerName, out int layer))
            {
                // Unity returns -1 for any name not set in the project; here -1 comes only once
                // user layers 8 to 31 are all taken.
                if (s_Layers.Count >= 5 + 24) return -1;
                s_Layers[layerName] = layer = 8 + s_Layers.Count - 5;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => NameToLayer(n) < 0 ? mask : mask | 1 << NameToLayer(n));
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static IEnumerable<Collider> Active() =>
            Engine.s_Components.OfType<Collider>().Where(c => !c.m_Destroyed && c.enabled && c.gameObject.activeInHierarchy).ToArray();

        /// <summary>Sends Enter for pairs that began to overlap and Exit for pairs that stopped, both still active.</summary>
        internal static void Simulate()
        {
            Collider[] all = Active().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if ((all[i].Center - all[j].Center).magnitude <= all[i].Radius + all[j].Radius && !SameBody(all[i], all[j]))
                        now.Add(all[i].GetInstanceID() < all[j].GetInstanceID() ? (all[i], all[j]) : (all[j], all[i]));
            // No Stay messages are sent, unlike Unity's OnTriggerStay and OnCollisionStay.
            foreach (var pair in now.Where(p => !s_Contacts.Contains(p)).ToArray()) Contact(pair, "Enter");
            foreach (var pair in s_Contacts.Where(p => !now.Contains(p)).ToArray())
                if (pair.Item1 && pair.Item2 && all.Contains(pair.Item1) && all.Contains(pair.Item2)) Contact(pair, "Exit");
            s_Contacts.Clear();
            s_Contacts.UnionWith(now);
        }

        static bool SameBody(Collider a, Collider b) => a.gameObject == b.gameObject || a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody;

        static void Contact((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Send(pair.a, pair.b, trigger, phase);
            Send(pair.b, pair.a, trigger, phase);
        }

        static void Send(Collider self, Collider other, bool trigger, string phase)
        {
            object arg = trigger ? other : new Collision { collider = other };
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = Cast(ray, 0, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, 0, maxDistance, layerMask).OrderBy(h => h.distance).ToArray();

        /// <summary>Colliders that already overlap the sphere at the origin are hit at distance 0.</summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, radius, maxDistance, layerMask).OrderBy(h => h.distance).ToArray();

        static IEnumerable<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            foreach (Collider c in Active())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                Vector3 center = c.Center, oc = ray.origin - center;
                float r = c.Radius + radius, b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
                if (disc < 0) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0)
                {
                    if (radius <= 0 || -b + Math.Sqrt(disc) < 0) continue;
                    t = 0;
                }
                if (t > maxDistance) continue;
                Vector3 normal = (ray.GetPoint(t) - center).normalized;
                yield return new RaycastHit { point = center + normal * c.Radius, distance = t, collider = c };
            }
        }
    }
}

// Stand-in for the Unity engine, written from what src/ calls: game objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        /// <summary>Scene handle of a root: the loaded scene, <see cref="Engine.DontDestroyScene"/>, or 0 for an asset (never active).</summary>
        internal int m_Scene;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = Engine.s_Scene.handle;
            m_Transform = new Transform();
            Engine.Attach(this, m_Transform);
            Engine.s_Objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(bool raw) { }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && !m_Destroyed && (m_Transform.m_Parent == null ? m_Scene != 0 : m_Transform.m_Parent.m_GameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Types whose required components are being added, so that two types requiring each other end.</summary>
        static readonly HashSet<Type> s_Adding = new HashSet<Type>();

        public Component AddComponent(Type type)
        {
            if (s_Adding.Add(type))
            {
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type t in r.m_Types)
                        if (GetComponent(t) == null && !s_Adding.Contains(t)) AddComponent(t);
                s_Adding.Remove(type);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(m_Transform)) Engine.ReplaceTransform(this, (Transform)Activator.CreateInstance(type, true));
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        IEnumerable<Component> Live => m_Components.Where(c => !c.m_Destroyed);
        public T GetComponent<T>() => Live.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => Live.FirstOrDefault(c => c.GetType().Name == type);
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();
        IEnumerable<T> InChildren<T>(bool includeInactive) =>
            !includeInactive && !activeInHierarchy ? Enumerable.Empty<T>()
                : Live.OfType<T>().Concat(m_Transform.m_Children.SelectMany(c => c.m_GameObject.InChildren<T>(includeInactive)));
        /// <summary>
        /// Walks up the parents without checking whether objects are active, so it also returns
        /// components on inactive objects, which Unity skips by default.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>Calls the method on every behaviour of this object, whatever its access.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Behaviour b in Live.OfType<Behaviour>().ToArray()) received |= Engine.Message(b, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>Active objects only; a name with slashes is a path from a root.</summary>
        public static GameObject Find(string name)
        {
            if (!name.Contains('/')) return Engine.s_Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
            string[] path = name.TrimStart('/').Split('/', 2);
            return Engine.s_Objects.Where(go => go.m_Transform.m_Parent == null && go.name == path[0])
                .Select(go => go.m_Transform.Find(path[1])?.m_GameObject).FirstOrDefault(go => go != null && go.activeInHierarchy);
        }
    }
}

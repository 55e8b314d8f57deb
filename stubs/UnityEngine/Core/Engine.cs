// Stand-in for the Unity engine, written from what src/ calls: object registry, life cycle, cloning and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const int DontDestroyScene = -1;
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
        internal static Scene s_Scene = new Scene(1);
        static readonly Dictionary<(Type, string), (MethodInfo method, Type parameter)[]> s_Methods = new Dictionary<(Type, string), (MethodInfo, Type)[]>();

        #region Life cycle

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            s_Components.Add(c);
        }

        internal static void ReplaceTransform(GameObject go, Transform t)
        {
            Transform old = go.m_Transform;
            t.m_GameObject = go;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            foreach (Transform c in old.m_Children) c.m_Parent = t;
            t.m_Children.AddRange(old.m_Children);
            go.m_Components[go.m_Components.IndexOf(old)] = t;
            s_Components[s_Components.IndexOf(old)] = t;
            go.m_Transform = t;
            old.m_Destroyed = true;
        }

        /// <summary>The component's object is active: Awake once, then OnEnable when enabled.</summary>
        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Message(b, "Awake");
            }
            if (b.enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Message(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            Message(b, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (active) Activate(c);
                else if (c is Behaviour b)
                {
                    Disable(b);
                    StopCoroutines(b);
                }
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf && t.m_Parent == go.m_Transform) ActivationChanged(t.m_GameObject, active);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform t in go.m_Transform.m_Children.ToArray()) DestroyNow(t.m_GameObject);
                foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            else if (o is Transform)
                Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
                DestroyComponent(c);
            else
                o.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b)
            {
                Disable(b);
                StopCoroutines(b);
                if (b.m_Awoken) Message(b, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
            s_Components.Remove(c);
        }

        #endregion

        #region Messages

        /// <summary>Calls the most derived method of that name, whatever its access; false when there is none.</summary>
        internal static bool Message(Behaviour b, string name, object arg = null)
        {
            Type type = b.GetType();
            if (!s_Methods.TryGetValue((type, name), out var methods))
            {
                var found = new List<(MethodInfo method, Type parameter)>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        Type p = ps.Length == 1 ? ps[0].ParameterType : null;
                        if (m.Name == name && ps.Length <= 1 && !found.Any(f => (f.parameter == null) == (p == null))) found.Add((m, p));
                    }
                s_Methods[(type, name)] = methods = found.ToArray();
            }
            var (method, parameter) = methods.FirstOrDefault(m => m.parameter != null && m.parameter.IsInstanceOfType(arg));
            if (method == null) (method, parameter) = methods.FirstOrDefault(m => m.parameter == null || arg == null && !m.parameter.IsValueType);
            if (method == null) return false;
            object result = null;
            try
            {
                result = method.Invoke(b, parameter == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            if (result is IEnumerator routine && b is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            return true;
        }

        #endregion

        #region Coroutines

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        internal static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    c.m_Done = c.m_Stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = y;
                c.m_Frame = Time.frameCount;
                c.m_Until = y is WaitForSeconds w ? Time.time + w.m_Seconds : 0;
                return;
            }
        }

        static bool Ready(Coroutine c) => c.m_Wait switch
        {
            WaitForSeconds _ => Time.time >= c.m_Until,
            Coroutine other => other.m_Done,
            AsyncOperation op => op.isDone,
            _ => Time.frameCount > c.m_Frame
        };

        internal static void StopCoroutines(Behaviour b)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == b) c.m_Done = true;
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? ((Component)original).m_GameObject;
            if (parent == null && !position.HasValue && source.m_Transform.m_Parent != null)
            {
                position = source.m_Transform.position;
                rotation = source.m_Transform.rotation;
            }
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
                if (pair.Key is Component c)
                {
                    CopyFields(c, pair.Value, map, typeof(Component));
                    CopyListeners(c, (Component)pair.Value, map);
                }
            root.name = source.name + "(Clone)";
            root.m_Scene = s_Scene.handle;
            if (parent != null)
            {
                root.m_Transform.m_Parent = parent;
                parent.m_Children.Add(root.m_Transform);
            }
            if (position.HasValue)
            {
                root.m_Transform.position = position.Value;
                root.m_Transform.rotation = rotation;
            }
            if (root.activeInHierarchy) ActivationChanged(root, true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(true) { name = source.name, tag = source.tag, layer = source.layer, m_ActiveSelf = source.m_ActiveSelf };
            map[source] = go;
            s_Objects.Add(go);
            foreach (Component c in source.m_Components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = copy;
                Attach(go, copy);
                if (c == source.m_Transform) go.m_Transform = (Transform)copy;
            }
            foreach (Transform t in source.m_Transform.m_Children)
            {
                Transform child = CloneTree(t.m_GameObject, map).m_Transform;
                child.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(child);
            }
            return go;
        }

        /// <summary>Copies the serializable instance fields declared below <paramref name="stop"/>: not readonly, not [NonSerialized], no delegates.</summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map, Type stop)
        {
            // Private fields are copied too, unlike Unity's Instantiate, which copies only
            // serialized fields (public or marked SerializeField) and leaves the others at what
            // the clone's constructor and initialisers set.
            for (Type t = source.GetType(); t != stop && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(target, Map(f.GetValue(source), map));
        }

        /// <summary>The copy's events keep the listeners that point into the copied hierarchy, pointed at the copies, as a prefab's saved listeners do.</summary>
        static void CopyListeners(Component source, Component target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(source) is UnityEventBase e)
                        foreach (Delegate listener in e.m_Listeners)
                            if (listener.Target != null && map.TryGetValue(listener.Target, out object copy))
                                ((UnityEventBase)f.GetValue(target)).m_Listeners.Add(Delegate.CreateDelegate(listener.GetType(), copy, listener.Method));
        }

        /// <summary>References into the cloned hierarchy point at the clones; lists, arrays and serializable classes are copied.</summary>
        static object Map(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object) return value;
            Type type = value.GetType();
            if (value is Array array && array.Rank == 1)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(Map(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute)) && type.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, map, typeof(object));
                return copy;
            }
            // Any other reference, such as a Dictionary, ends up shared by the original and the
            // clone, whereas Unity does not serialize such fields and the clone keeps its own
            // initialised value.
            return value;
        }

        #endregion

        #region Frame

        /// <summary>Start, before the first Update, for every behaviour that is enabled and active (OnEnable called).</summary>
        static void RunStarts()
        {
            Behaviour[] pending;
            while ((pending = s_Components.OfType<Behaviour>().Where(b => !b.m_Started && b.m_OnEnableCalled).ToArray()).Length > 0)
                foreach (Behaviour b in pending)
                    if (!b.m_Started && b.m_OnEnableCalled)
                    {
                        b.m_Started = true;
                        Message(b, "Start");
                    }
        }

        /// <summary>Sends the message to the started behaviours that are still enabled and active when their turn comes.</summary>
        static void Each(string message)
        {
            foreach (Behaviour b in s_Components.OfType<Behaviour>().ToArray())
                if (b.m_Started && b.m_OnEnableCalled) Message(b, message);
        }

        internal static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            // deltaTime is the host's step times timeScale with no cap, unlike Unity, which clamps
            // it to Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame on the frame's own
            // delta, unlike Unity, which runs them zero or more times on the fixed timestep.
            Each("FixedUpdate");
            Physics.Simulate();
            RunStarts();
            Each("Update");
            foreach (var invoke in s_Invokes.Where(i => i.time <= Time.time).ToArray())
            {
                s_Invokes.Remove(invoke);
                if (invoke.target) Message(invoke.target, invoke.method);
            }
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && Ready(c)) Step(c);
            s_Coroutines.RemoveAll(c => c.m_Done);
            foreach (Component c in s_Components.ToArray())
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) c.EngineFrame();
            Each("LateUpdate");
            // OnGUI is sent once per queued event and not at all in a frame with no events, unlike
            // Unity, which also sends layout and repaint events every frame.
            foreach (Event e in Event.s_Queue.ToArray())
            {
                Event.current = e;
                Each("OnGUI");
            }
            Event.s_Queue.Clear();
            Event.current = null;
            while (s_Destroys.Any(d => d.time <= Time.time))
                foreach (var d in s_Destroys.Where(d => d.time <= Time.time).ToArray())
                {
                    s_Destroys.Remove(d);
                    DestroyNow(d.obj);
                }
            SceneManager.LoadPending();
        }

        internal static void Reset()
        {
            while (s_Objects.Count > 0)
                foreach (GameObject go in s_Objects.ToArray()) DestroyNow(go);
            s_Components.Clear();
            s_Destroys.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Scene = new Scene(s_Scene.handle + 1);
            Time.frameCount = 0;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            // Every reset seeds Random with 0 so that runs repeat, unlike Unity, which seeds it
            // differently at each start.
            Random.s_Random = new System.Random(0);
        }

        #endregion
    }
}

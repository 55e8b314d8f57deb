// Stand-in for the Unity engine, written from what src/ calls: scene loading through host-registered builders, and analytics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int handle) { this.handle = handle; }
        public int handle { get; }
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>A load takes effect at the end of the frame: the roots not kept by DontDestroyOnLoad go, then the registered builder runs.</summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static (string name, AsyncOperation op)? s_Pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending = (sceneName, op);
            return op;
        }

        internal static void LoadPending()
        {
            if (s_Pending == null) return;
            (string name, AsyncOperation op) = s_Pending.Value;
            if (!op.allowSceneActivation)
            {
                op.progress = 0.9f;
                return;
            }
            s_Pending = null;
            Scene old = Engine.s_Scene;
            foreach (GameObject go in Engine.s_Objects.ToArray())
                if (go.m_Scene == old.handle && go.transform.parent == null) Engine.DestroyNow(go);
            Engine.s_Destroys.RemoveAll(d => !d.obj);
            Raise(() => sceneUnloaded?.Invoke(old));
            Engine.s_Scene = new Scene(old.handle + 1);
            s_Builders[name]();
            Raise(() => sceneLoaded?.Invoke(Engine.s_Scene, LoadSceneMode.Single));
            op.progress = 1;
            op.isDone = true;
        }

        static void Raise(Action handlers)
        {
            try
            {
                handlers();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Reset()
        {
            s_Builders.Clear();
            s_Pending = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Logs the event and keeps it in <see cref="EngineHost.AnalyticsEvents"/>.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // Nothing is sent to a service, unlike Unity Analytics, and the result is always Ok.
            EngineHost.AnalyticsEvents.Add((customEventName, eventData));
            Debug.Log($"Analytics {customEventName}: " + string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(p => $"{p.Key}={p.Value}")));
            return AnalyticsResult.Ok;
        }
    }
}

// Stand-in for the Unity engine: the host's controls (not Unity API), used only by example/ and tests/.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Events sent through Analytics.CustomEvent, in order.</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> AnalyticsEvents = new List<(string, IDictionary<string, object>)>();

        /// <summary>Exceptions thrown by scripts during messages and coroutines (logged, then the frame goes on as in Unity).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Destroys every object and clears scenes, time, input, assets, remote settings and in-memory player prefs.</summary>
        public static void Reset()
        {
            Engine.Reset();
            ComponentStatics.ResetStatics();
            SceneManager.Reset();
            Input.Reset();
            Resources.s_Assets.Clear();
            RemoteSettings.Reset();
            PlayerPrefs.Reset();
            AnalyticsEvents.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            Application.systemLanguage = SystemLanguage.English;
            SetScreenSize(1080, 1920);
            Physics.gravity = new Vector3(0, -9.81f, 0);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step(float deltaTime = 1f / 30f) => Engine.Frame(deltaTime);

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float t = 0; t < seconds - deltaTime / 2; t += deltaTime) Step(deltaTime);
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as when the app goes to or leaves the background.</summary>
        public static void SetPaused(bool paused)
        {
            foreach (Behaviour b in Engine.s_Components.OfType<Behaviour>().ToArray())
                if (!b.m_Destroyed && b.isActiveAndEnabled) Engine.Message(b, "OnApplicationPause", paused);
        }

        /// <summary>Touches held until changed.</summary>
        public static void SetTouches(params Touch[] touches) => Input.s_Touches = touches;

        /// <summary>Button state is read at the start of the next frame (down/up for that frame).</summary>
        public static void SetMouse(Vector3 position, bool button0)
        {
            Input.mousePosition = position;
            Input.s_MouseNext = button0;
        }

        /// <summary>Queues a KeyDown and a KeyUp GUI event for the next frame's OnGUI.</summary>
        public static void PressKey(KeyCode key)
        {
            QueueEvent(new Event { rawType = EventType.KeyDown, keyCode = key });
            QueueEvent(new Event { rawType = EventType.KeyUp, keyCode = key });
        }

        public static void QueueEvent(Event e) => Event.s_Queue.Add(e);

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetSystemLanguage(SystemLanguage language) => Application.systemLanguage = language;

        /// <summary>The builder creates the scene's objects when the scene loads.</summary>
        public static void RegisterScene(string name, Action builder) => SceneManager.s_Builders[name] = builder;

        /// <summary>
        /// Resources.Load(path) returns the asset. A game object (or a component's object) becomes a prefab: out of every scene and
        /// never active, so components added after registering are not awoken; Instantiate makes live copies.
        /// </summary>
        public static void RegisterAsset(string path, Object asset)
        {
            GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null && go.m_Scene != 0)
            {
                bool was = go.activeInHierarchy;
                go.transform.SetParent(null);
                go.m_Scene = 0;
                if (was) Engine.ActivationChanged(go, false);
            }
            Resources.s_Assets[path] = go ?? asset;
        }

        /// <summary>Sets remote settings values (over RemoteSettings.json) and raises RemoteSettings.Updated.</summary>
        public static void SetRemoteSettings(IDictionary<string, object> values) => RemoteSettings.Set(values);

        /// <summary>The behaviour runs in the animator's state of that name; a state entered by trigger is left on the exit trigger, when given.</summary>
        public static void BindAnimatorState(Animator animator, string stateName, StateMachineBehaviour behaviour, string exitTrigger = null) => animator.BindState(stateName, behaviour, exitTrigger);
    }
}

// Stand-in for the Unity engine, written from what src/ calls: touches, mouse and GUI key events set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] s_Touches = new Touch[0];
        internal static bool s_MouseNext;
        static bool s_Mouse, s_MouseDown, s_MouseUp;

        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only the left button (0) is tracked, so any other button always reads as not pressed,
        /// while Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Mouse;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_MouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_MouseUp;

        internal static void BeginFrame()
        {
            s_MouseDown = s_MouseNext && !s_Mouse;
            s_MouseUp = !s_MouseNext && s_Mouse;
            s_Mouse = s_MouseNext;
        }

        internal static void Reset()
        {
            s_Touches = new Touch[0];
            s_MouseNext = s_Mouse = s_MouseDown = s_MouseUp = false;
            mousePosition = Vector3.zero;
            Event.s_Queue.Clear();
            Event.current = null;
        }
    }

    public static class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum EventType { KeyDown = 4, KeyUp = 5, Used = 12 }

    /// <summary>A GUI event; OnGUI runs once per queued event with it as <see cref="current"/>.</summary>
    public class Event
    {
        internal static readonly List<Event> s_Queue = new List<Event>();

        public static Event current { get; internal set; }
        public EventType rawType { get; internal set; }
        public KeyCode keyCode { get; set; }
        /// <summary>
        /// Does nothing here, while Unity marks the event as used.
        /// </summary>
        public void Use() { }
    }
}

/*
 * Tests the current IMGUI event for an Escape press or release. A static flag is carried from a
 * consumed press to the next release, so that release is not acted on twice.
 */
using UnityEngine;

namespace EvnoVia
{
    public static class EscapeKeyHandler
    {
        private static bool EscapeActionHandled = false;

        public static bool HandleEscapeKeyDown()
        {
            return Event.current.rawType == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape;
        }

        public static bool HandleEscapeKeyUp()
        {
            // The flag is read and reset only when the event is an Escape key-up, because && stops
            // at the first false test.
            return Event.current.rawType == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape && !ShouldHandleEscapeKeyUpAndReset();
        }

        public static void HandleEscapeKeyDownConsumed()
        {
            EscapeActionHandled = true;
            Event.current.Use();
        }

        private static bool ShouldHandleEscapeKeyUpAndReset()
        {
            bool handled = EscapeActionHandled;
            EscapeActionHandled = false;
            return handled;
        }
    }
}

/*
 * Reduces the first touch to a TouchStatus holding a state, a screen position and whether the
 * point is over UI. A mouse variant builds the same status from the left button, with the UI check
 * done through IsPointerOverGameObject. Helpers raycast a screen point against the UI and against
 * tagged scene colliders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvnoVia
{
    public static class TouchInput
    {
        public static TouchStatus GetStatus()
        {
            return GetStatusFromTouch();
        }

        public static bool IsOverUI(Vector2 position)
        {
            if (!EventSystem.current)
            {
                // With no event system, no point counts as over UI.
                return false;
            }

            var pointerData = new PointerEventData(EventSystem.current) { position = position };
            var raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, raycastResults);
            // Any UI raycast hit counts, whichever object it belongs to.
            return raycastResults.Count > 0;
        }

        public static Vector3 GetTouchWorldPosition(Vector2 touchPosition, string searchTag)
        {
            Ray ray = Camera.main.ScreenPointToRay(touchPosition);
            // RaycastAll results are not sorted by distance, so with several tagged hits the one
            // returned is not necessarily the nearest.
            RaycastHit[] hits = Physics.RaycastAll(ray);

            foreach (RaycastHit hit in hits)
            {
                if (hit.transform.tag == searchTag)
                {
                    return hit.point;
                }
            }

            // Vector3.zero is returned when no hit carries the tag.
            return Vector3.zero;
        }

        private static TouchStatus GetStatusFromMouse()
        {
            TouchState state = TouchState.None;
            if (Input.GetMouseButtonDown(0)) // Left (primary) button
            {
                state = TouchState.Began;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                state = TouchState.Ended;
            }
            else if (Input.GetMouseButton(0))
            {
                state = TouchState.Held;
            }

            return new TouchStatus
            {
                State = state,
                Position = Input.mousePosition,
                IsOverUI = EventSystem.current && EventSystem.current.IsPointerOverGameObject()
            };
        }

        private static TouchStatus GetStatusFromTouch()
        {
            if (Input.touchCount > 0)
            {
                // Only the first touch is read; any other touches are ignored.
                var touch = Input.GetTouch(0);
                var state = TouchState.None;

                if (touch.phase == TouchPhase.Began)
                {
                    state = TouchState.Began;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    state = TouchState.Ended;
                }
                else if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
                {
                    // Any other phase, such as Canceled, leaves the state as None.
                    state = TouchState.Held;
                }

                return new TouchStatus
                {
                    State = state,
                    Position = touch.position,
                    IsOverUI = IsOverUI(touch.position)
                };
            }

            // With no touches, a default TouchStatus is returned.
            return new TouchStatus();
        }
    }
}

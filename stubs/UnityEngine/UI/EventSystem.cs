// Stand-in for the Unity engine, written from what src/ calls: an event system whose raycasts hit
// no UI.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
    }

    public struct RaycastResult { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        internal static EventSystem s_Current;

        /// <summary>The most recently enabled event system.</summary>
        public static EventSystem current => s_Current;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
        public bool IsPointerOverGameObject() => false;

        void OnEnable() => s_Current = this;

        void OnDisable()
        {
            if (s_Current == this)
                s_Current = null;
        }
    }
}

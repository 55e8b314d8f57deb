// Stand-in for the Unity engine: clears the registries behind Camera.main, Terrain.activeTerrain
// and EventSystem.current between tests.

namespace UnityEngine
{
    internal static class ComponentStatics
    {
        internal static void ResetStatics()
        {
            Camera.s_Enabled.Clear();
            Terrain.s_Enabled.Clear();
            EventSystems.EventSystem.s_Current = null;
        }
    }
}

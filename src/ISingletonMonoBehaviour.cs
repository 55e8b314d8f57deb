using UnityEngine;

/// <summary>
/// ISingletonMonoBehaviour is used to identify any MonoBehaviour as a singleton.
/// If a gameobject already exists with a singleton monobehaviour-inherited behaviour,
/// then no new object is created.
/// Singletons are tied to specific scenes and will not exist if the scene is not active.
/// </summary>
interface ISingletonMonoBehaviour
{
	/// <summary>
	/// Marks a behaviour as a scene-bound singleton.
	/// </summary>
	bool isSingletonObject { get; }
}

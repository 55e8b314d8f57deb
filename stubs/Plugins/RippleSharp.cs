// Stand-in for the water-ripple renderer, written from what src/ calls: splashes are recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public class RippleSharp : MonoBehaviour
{
    /// <summary>Screen points of the splashes so far, for the host to read.</summary>
    public readonly List<Vector3> Splashes = new List<Vector3>();

    public void SplashAtScreenPoint(Vector3 position)
    {
        Splashes.Add(position);
        Debug.Log("RippleSharp: splash at " + position);
    }
}

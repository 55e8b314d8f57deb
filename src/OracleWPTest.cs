/*
 * On start, makes the linked Oracle follow the serialized waypoints, passing 0.8f first.
 */
using EvnoVia;
using UnityEngine;

public class OracleWPTest : MonoBehaviour
{
    [SerializeField]
    public Transform[] _waypoints;

    [SerializeField]
    public Oracle _oracle;

    void Start()
    {
        _oracle.FollowWayPoints(0.8f, _waypoints);
    }

}

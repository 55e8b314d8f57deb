/*
 * One frame's touch reading: its state, its screen position, and whether it is over UI.
 */
using UnityEngine;

namespace EvnoVia
{
    public struct TouchStatus
    {
        public TouchState State;
        public Vector2 Position;
        public bool IsOverUI;
    }
}

/*
 * Serializable pairing of a name with a portrait sprite.
 */
using UnityEngine;

namespace EvnoVia
{
    [System.Serializable]
    public struct CharacterPortrait
    {
        public string Name;
        public Sprite Portrait;
    }
}

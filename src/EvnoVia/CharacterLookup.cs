/*
 * Scene-wide singleton that holds inspector-assigned references to the player, the guide oracle
 * and the character portraits, so other scripts reach them through
 * Singleton<CharacterLookup>.Instance; Portraits hands back the live list, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvnoVia {
    public class CharacterLookup : Singleton<CharacterLookup> {
        [SerializeField]
        public Player m_player = null;
        [SerializeField]
        public Oracle m_guide = null;
        [SerializeField]
        public List<CharacterPortrait> m_portraits = new List<CharacterPortrait>();

        public Player Player {
            get { return m_player; }
        }
        public Oracle Guide {
            get { return m_guide; }
        }
        public List<CharacterPortrait> Portraits {
            get { return m_portraits; }
        }
    }
}

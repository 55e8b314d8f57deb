using System;

namespace EvnoVia
{
    /// <summary>
    /// One step of a mission, reached by activating its Target.
    /// </summary>
    [Serializable]
    public class MissionObjective
    {
        public string Description;
        public Interaction Target;
    }
}

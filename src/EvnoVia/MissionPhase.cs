/*
 * Completed is -1, so it sits apart from NotStarted at 0 and First at 1.
 */
namespace EvnoVia
{
    public enum MissionPhase
    {
        Completed = -1,
        NotStarted,
        First
    };
}

/*
 * Contract for objects that take an OnStateExit call from a state machine.
 */
namespace EvnoVia
{
    public interface IStateMachineListener
    {
        void OnStateExit();
    }
}

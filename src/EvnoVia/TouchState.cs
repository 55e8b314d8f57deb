/*
 * Touch phases read by the cave player: none, began, held and ended.
 */
namespace EvnoVia
{
    public enum TouchState
    {
        None,
        Began,
        Held,
        Ended
    }
}

/*
 * Four panel animation states: two at rest (hidden, shown) and two in transition.
 */
namespace EvnoVia
{
    public enum AnimatedPanelState
    {
        Hidden,
        Showing,
        Shown,
        Hiding
    };
}

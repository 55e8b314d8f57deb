/*
 * States a firefly can be in: flying, caught, hovering, flying away, or inactive.
 */
namespace EvnoVia
{
    public enum FireflyState
    {
        Flying,
        Caught,
        Hovering,
        FlyingAway,
        Inactive
    }
}

/*
 * Places recorded as the player's current location; the cave sets Cave when it starts.
 */
namespace EvnoVia
{
    public enum LocationType
    {
        None,
        Cave,
        GuideHut,
        Pool
    }
}

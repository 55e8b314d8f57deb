/*
 * Contract for anything that can persist the player session through Save.
 */
namespace EvnoVia
{
    public interface IPlayerSessionStore
    {
        void Save();
    }
}

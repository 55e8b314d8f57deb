/*
 * Seven item kinds, from candle and hammer to notebook and quest log.
 */
namespace EvnoVia
{
    public enum ItemType
    {
        Candle, Hammer, Map, Net, FishingRod, Notebook, QuestLog
    }
}

/*
 * HUD modes: the normal view, or the map, candle, notebook or quest log view.
 */
namespace EvnoVia { 
    public enum GameHudMode
    {
        Normal,
        Map,
        Candle,
        Notebook,
        QuestLog
    }
}

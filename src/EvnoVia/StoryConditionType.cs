/*
 * Condition kinds: None, then Not, And and Or for combining, then single tests on display, items,
 * locations, missions, quests, XP, chance, comparisons, stories and crystals.
 */
namespace EvnoVia
{
    public enum StoryConditionType
    {
        None,
        Not,
        And,
        Or,
        
        Displayed,
        HasItem,
        LocationDiscovered,
        MissionActive,
        MissionComplete,
        AllMissionsComplete,        
        ActiveQuests,
        AllQuestsComplete,
        XpLevel,
        Random,
        Comparison,
        HasStory,
        HasSosCrystal
    }
}

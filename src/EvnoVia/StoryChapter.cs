/*
 * The seven story chapters, each mapped to its own clip in StoryResources.
 */
namespace EvnoVia
{
    public enum StoryChapter
    {
        ThePerson,
        TheHeartOfTheStory,
        TheChallenge,
        Helpers,
        SpecialObject,
        TheLesson,
        Unsaid
    }
}

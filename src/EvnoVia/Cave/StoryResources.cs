/*
 * Serializable bundle of one story's key, picture and one audio clip per chapter. IsChapterPlayed
 * looks for a matching record in the player session, and GetChapterAudio maps a chapter to its
 * clip field.
 */
using UnityEngine;

namespace EvnoVia.Cave
{
    [System.Serializable]
    public struct StoryResources
    {
        public string Story;
        public Sprite Picture;
        public AudioClip ThePerson;
        public AudioClip TheHeartOfTheStory;
        public AudioClip TheChallenge;
        public AudioClip Helpers;
        public AudioClip SpecialObject;
        public AudioClip TheLesson;
        public AudioClip Unsaid;

        public bool IsChapterPlayed(EvnoVia.StoryChapter chapter)
        {
            // A fresh record is built for the lookup, so a match depends on how the collection
            // compares these records.
            return Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Story.PlayedStoryChapters.Contains(
                new PlayerSessionDAO.PlayedStoryAudioFileDAO(Story, chapter));
        }

        public AudioClip GetChapterAudio(EvnoVia.StoryChapter chapter)
        {
            switch (chapter)
            {
                case StoryChapter.ThePerson: return ThePerson;
                case StoryChapter.TheHeartOfTheStory: return TheHeartOfTheStory;
                case StoryChapter.TheChallenge: return TheChallenge;
                case StoryChapter.Helpers: return Helpers;
                case StoryChapter.SpecialObject: return SpecialObject;
                case StoryChapter.TheLesson: return TheLesson;
                case StoryChapter.Unsaid: return Unsaid;
            }
            // A value outside the seven listed chapters gets no clip.
            return null;
        }
    }
}

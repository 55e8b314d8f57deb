/*
 * Fills a story preview card with the name, the quoted hook and the picture. The new badge shows
 * while any StoryChapter value is unplayed. The favourite badge shows when the story is in the
 * player's favourites. The warning icon shows when any chapter warning is true.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia.Cave
{
    public class StoryPreview : MonoBehaviour
    {
        [SerializeField]
        public GameObject _New;

        [SerializeField]
        public GameObject _Favourite;

        [SerializeField]
        public GameObject _WarningIcon;

        [SerializeField]
        public Text _NameText;

        [SerializeField]
        public Text _HookText;

        [SerializeField]
        public Image _Picture;

        public string Story { get; private set; }

        public void Init(StoryResources story)
        {
            Story = story.Story;

            var AllChapters = (EvnoVia.StoryChapter[])System.Enum.GetValues(typeof(StoryChapter));
            _New.SetActive(AllChapters.Any(F => !story.IsChapterPlayed(F)));

            var IsFavourite = Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Story.FavouriteStories.Contains(story.Story);
            _Favourite.SetActive(IsFavourite);

            var things = Singleton<ApplicationManager>.Instance.StoryDAO.Stories[story.Story];

            _NameText.text = things.name;
            _HookText.text = "\"" + things.hook + "\"";
            _Picture.sprite = story.Picture;

            _WarningIcon.SetActive(things.chapterWarnings.Any(CW => CW.Value));
        }
    }
}

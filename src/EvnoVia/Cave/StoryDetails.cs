/*
 * Fills the story details panel from the story's DAO entry and its resources. It then hands the
 * story and this object's audio source to every StoryAudioPlayer under _PlayersParent, so all
 * chapters share one source. ToggleFavourite adds the story to the player's favourites or removes
 * it, then refreshes the two buttons. One button shows when the story is a favourite, the other
 * when it is not.
 */
using EvnoVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia.Cave
{
    /// <summary>
    /// The audio source is required because Init passes it to the chapter players as their shared
    /// source.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class StoryDetails : MonoBehaviour
    {
        [SerializeField]
        public GameObject _FavouriteOnButton;

        [SerializeField]
        public GameObject _FavouriteOffButton;

        [SerializeField]
        public Text _NameText;

        [SerializeField]
        public Text _AgeText;

        [SerializeField]
        public Text _SuperpowerText;

        [SerializeField]
        public Text _PersonText;

        [SerializeField]
        public Text _ItemText;

        [SerializeField]
        public Text _HookText;

        [SerializeField]
        public Image _Picture;

        [SerializeField]
        public GameObject _PlayersParent;

        private string _Story;

        public void Init(StoryResources story)
        {
            _Story = story.Story;
            var StoryDetails = Singleton<ApplicationManager>.Instance.StoryDAO.Stories[story.Story];

            _NameText.text = StoryDetails.name;
            _AgeText.text = "Age at loss: " + StoryDetails.age;
            _SuperpowerText.text = "Superpower: " + StoryDetails.superpower;
            _PersonText.text = "Loved one: " + StoryDetails.person;
            _ItemText.text = "Object: " + StoryDetails.item;
            // The hook appears inside double quotes.
            _HookText.text = "\"" + StoryDetails.hook + "\"";
            _Picture.sprite = story.Picture;

            var AudioSource = GetComponent<AudioSource>();
            // Passing true includes inactive children, so chapter players that are hidden right
            // now are still initialised.
            var Players = _PlayersParent.GetComponentsInChildren<StoryAudioPlayer>(true);
            foreach (var Player in Players)
            {
                Player.Init(story, AudioSource);
            }

            UpdateFavouriteButtons();
        }

        public void ToggleFavourite()
        {
            // The check and the removal both go through the ICollection<string> interface of the
            // favourites collection.
            if (((ICollection<string>)Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Story.FavouriteStories).Contains(_Story))
            {
                ((ICollection<string>)Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Story.FavouriteStories).Remove(_Story);
            }
            else
            {
                Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Story.FavouriteStories.Add(_Story);
            }
            UpdateFavouriteButtons();
        }

        private void UpdateFavouriteButtons()
        {
            // The state is read back from the stored favourites instead of flipped locally, so the
            // buttons match what is saved.
            bool IsFavourite = Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Story.FavouriteStories.Contains(_Story);
            _FavouriteOnButton.SetActive(IsFavourite);
            _FavouriteOffButton.SetActive(!IsFavourite);
        }
    }
}

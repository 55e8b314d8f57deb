/*
 * Shows a panel of story previews, one for each unlocked story with favourites listed first, and
 * switches to a details view when a preview is clicked. Awake builds the previews once. Back
 * either returns from details to the previews, re-initialising the existing previews in the
 * current order, or closes the panel. BookshelfState records Preview, Details or Closed, and
 * HandleBackButton uses it to decide whether to consume a back press. The assets for each story
 * are looked up by name in _Resources.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia.Cave
{
    public class Bookshelf : AnimatedPanel
    {
        [SerializeField]
        public StoryPreview _PreviewPrefab;

        [SerializeField]
        public ScrollRect _PreviewScroll;

        [SerializeField]
        public StoryDetails _Details;

        [SerializeField]
        public GameObject _WarningInfo;

        [SerializeField]
        public StoryResources[] _Resources;

        /// <summary>
        /// Sorting by a bool in descending order puts favourites (true) before the rest, and
        /// OrderByDescending is stable, so each group keeps the stored unlock order; the order is
        /// recomputed on every access.
        /// </summary>
        public IEnumerable<string> UnlockedStories { get => ApplicationManager.Instance.PlayerSessionDAO.Story.UnlockedStories.OrderByDescending(IsStoryFavourite); }

        public BookshelfState BookshelfState { get; private set; }

        public override void Show()
        {
            BookshelfState = BookshelfState.Preview;
            base.Show();
        }

        public void Back()
        {
            if (_Details.gameObject.activeSelf)
            {
                BookshelfState = BookshelfState.Preview;
                _PreviewScroll.gameObject.SetActive(true);
                _Details.gameObject.SetActive(false);
                UpdatePreviewContent();
            }
            else
            {
                BookshelfState = BookshelfState.Closed;
                Hide(disableWhenComplete: false);
            }

            Messenger.Invoke("OnUiButtonClicked");
        }

        /// <summary>
        /// Closed is set only by the closing branch of Back, so the back press is consumed until
        /// the panel has actually been closed.
        /// </summary>
        protected override bool HandleBackButton()
        {
            if (BookshelfState != BookshelfState.Closed)
            {
                Back();
                return true;
            }
            return false;
        }

        protected void Awake()
        {
            base.Awake();
            // Previews are created only here; later, UpdatePreviewContent only re-initialises
            // these existing objects and adds none.
            CreatePreviewContent();
            _Details.gameObject.SetActive(false);
        }

        private void CreatePreviewContent()
        {
            foreach (string story in UnlockedStories)
            {
                StoryPreview StoryPreview = Instantiate(_PreviewPrefab, _PreviewScroll.content);
                // The listener reads the preview's Story when clicked rather than the loop
                // variable, so after a re-init it opens whichever story that preview now shows.
                StoryPreview.GetComponent<Button>().onClick.AddListener(() => SelectStory(StoryPreview.Story));
                StoryPreview.Init(FindStoryResources(story));
            }
        }

        private void UpdatePreviewContent()
        {
            // Previews are matched to stories by child order, which relies on there being at least
            // as many previews as unlocked stories; any extra previews keep their old data.
            StoryPreview[] previews = _PreviewScroll.content.GetComponentsInChildren<StoryPreview>();
            int index = 0;

            foreach (string story in UnlockedStories)
            {
                previews[index++].Init(FindStoryResources(story));
            }
        }

        private void SelectStory(string story)
        {
            BookshelfState = BookshelfState.Details;
            _PreviewScroll.gameObject.SetActive(false);
            _Details.Init(FindStoryResources(story));
            _Details.gameObject.SetActive(true);

            // The warning appears once per player session data: the first time a story with any
            // true chapter warning is opened.
            if (ApplicationManager.Instance.StoryDAO.Stories[story].chapterWarnings.Any(CW => CW.Value)
                && !ApplicationManager.Instance.PlayerSessionDAO.Story.WarningDisplayed)
            {
                _WarningInfo.SetActive(true);
                ApplicationManager.Instance.PlayerSessionDAO.Story.WarningDisplayed = true;
            }

            Messenger.Invoke("OnUiPanelDisplayed");
        }

        private StoryResources FindStoryResources(string story)
        {
            // Single throws when no resource, or more than one, has the given story name.
            return _Resources.Single(R => R.Story == story);
        }

        private bool IsStoryFavourite(string story)
        {
            return ApplicationManager.Instance.PlayerSessionDAO.Story.FavouriteStories.Contains(story);
        }
    }
}

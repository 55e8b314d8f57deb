using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// The notebook of caught message bottles: a list page and a page per bottle.
    /// </summary>
    public class NotebookPanel : ClosablePanel
    {
        [SerializeField]
        public BottleListPage _ListPage;

        [SerializeField]
        public BottleContentPage _ContentPage;

        /// <summary>
        /// Also the content page's back button, which it shows only for a page opened from the
        /// list.
        /// </summary>
        [SerializeField]
        public Button _BackButton;

        private bool m_canGoBack;

        public void Open()
        {
            gameObject.SetActive(true);
            ShowList();
            Show();
        }

        /// <summary>
        /// Opens straight on a bottle's page, which then has no way back to the list.
        /// </summary>
        public void Open(MessageBottleType bottleType)
        {
            gameObject.SetActive(true);
            ShowPage(bottleType, false);
            Show();
        }

        public void Forward(MessageBottleType bottleType)
        {
            ShowPage(bottleType, true);
            Messenger.Invoke("OnUiButtonClicked");
        }

        public void Back()
        {
            ShowList();
            Messenger.Invoke("OnUiButtonClicked");
        }

        /// <summary>
        /// The back key leaves a page for the list when it can, else closes the notebook.
        /// </summary>
        protected override bool HandleBackButton()
        {
            if (m_canGoBack)
            {
                Back();
            }
            else
            {
                Close();
            }
            return true;
        }

        protected new void Awake()
        {
            base.Awake();
            _BackButton.onClick.AddListener(Back);
        }

        /// <summary>
        /// Enabling the list page rebuilds it from the caught bottles. The buttons are set here as
        /// the content page sets them for a page.
        /// </summary>
        private void ShowList()
        {
            m_canGoBack = false;
            _ContentPage.gameObject.SetActive(false);
            _ListPage.gameObject.SetActive(true);
            _BackButton.gameObject.SetActive(false);
            _CloseButton.gameObject.SetActive(true);
        }

        private void ShowPage(MessageBottleType bottleType, bool allowBack)
        {
            m_canGoBack = allowBack;
            _ListPage.gameObject.SetActive(false);
            _ContentPage.gameObject.SetActive(true);
            _ContentPage.Init(bottleType, allowBack);
        }
    }
}

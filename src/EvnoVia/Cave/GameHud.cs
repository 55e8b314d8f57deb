/*
 * Cave HUD with a back button. Back reports a UI click and shows the loading screen for "island".
 * The escape key acts as Back and is then marked consumed. Conversations hide the button while
 * they run and show it again when they end.
 */
using EvnoVia;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia.Cave
{
    public class GameHud : Singleton<GameHud>
    {
        [SerializeField]  
        public Button _BackButton;

        [SerializeField]
        public Bookshelf _Bookshelf;

        public void Back()
        {
            Messenger.Invoke("OnUiButtonClicked");
            LoadingScreen.Instance.Show("island", "Leaving cave...");
        }

        public void Show()
        {
            _BackButton.gameObject.SetActive(true);
        }

        public void Hide()
        {
            _BackButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// This hides the base Awake, so base.Awake runs first to keep its setup.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            Singleton<StoryManager>.Instance.OnConversationStart += _ => Hide();
            Singleton<StoryManager>.Instance.OnConversationEnd += Show;
        }

        private void OnGUI()
        {
            if (EscapeKeyHandler.HandleEscapeKeyDown())
            {
                Back();
                EscapeKeyHandler.HandleEscapeKeyDownConsumed();
            }
        }
    }
}

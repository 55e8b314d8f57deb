using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// Offered at the guide's hut: enter the tree house or stay outside.
    /// </summary>
    public class GuideHutPanel : AnimatedPanel
    {
        [SerializeField]
        public Button _EnterButton;

        [SerializeField]
        public Button _CloseButton;

        public void Open()
        {
            gameObject.SetActive(true);
            Show();
        }

        public void Enter()
        {
            LoadingScreen.Instance.Show("treehouse", "");
            Messenger.Invoke("OnUiButtonClicked");
        }

        /// <summary>
        /// The hut's interaction locked the player's controls; staying outside gives them back.
        /// </summary>
        public void Close()
        {
            Hide();
            Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled(true);
            Messenger.Invoke("OnUiButtonClicked");
        }

        protected override bool HandleBackButton()
        {
            Close();
            return true;
        }

        protected new void Awake()
        {
            base.Awake();
            _EnterButton.onClick.AddListener(Enter);
            _CloseButton.onClick.AddListener(Close);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// Offered at the guide's hut: enter the tree house or stay outside.
    /// </summary>
    public class GuideHutPanel : ClosablePanel
    {
        [SerializeField]
        public Button _EnterButton;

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
        public override void Close()
        {
            base.Close();
            Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled(true);
        }

        protected new void Awake()
        {
            base.Awake();
            _EnterButton.onClick.AddListener(Enter);
        }
    }
}

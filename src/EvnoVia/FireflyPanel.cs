using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// The candle's panel of FireflyButtons, which recall the fireflies already met. It shows
    /// itself when its object is activated.
    /// </summary>
    public class FireflyPanel : AnimatedPanel
    {
        [SerializeField]
        public Button _CloseButton;

        public void Close()
        {
            Hide();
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
            _CloseButton.onClick.AddListener(Close);
        }

        private void OnEnable()
        {
            Show();
        }
    }
}

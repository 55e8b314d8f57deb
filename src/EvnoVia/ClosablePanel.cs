using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// A HUD panel that its close button and the back key hide.
    /// </summary>
    public class ClosablePanel : AnimatedPanel
    {
        [SerializeField]
        public Button _CloseButton;

        public virtual void Close()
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
    }
}

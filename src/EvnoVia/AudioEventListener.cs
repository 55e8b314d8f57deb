using UnityEngine;

namespace EvnoVia
{
    // This class has purposely been made quite dumb, and de-coupled from other dependencies, so it can easily be modified by audio designers.
    public class AudioEventListener : MonoBehaviour
    {
        /// <summary>
        /// Listeners are paired with OnDisable so a disabled object never receives sound events.
        /// </summary>
        private void OnEnable()
        {
            Messenger.AddListener("OnUiButtonClicked", OnUiButtonClickedCb);
            Messenger.AddListener("OnUiPanelDisplayed", OnUiPanelDisplayedCb);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("OnUiButtonClicked", OnUiButtonClickedCb);
            Messenger.RemoveListener("OnUiPanelDisplayed", OnUiPanelDisplayedCb);
        }

        private void OnUiButtonClickedCb()
        {
            AudioController.Play("sfx_button_click");
        }

        private void OnUiPanelDisplayedCb()
        {
            AudioController.Play("sfx_popup_appear");
        }
    }
}

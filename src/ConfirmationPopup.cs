/*
 * Clicking close hides this popup and the settings screen, shows the splash screen and sends a UI
 * click message; enabling the popup sends a panel-displayed message.
 */
using EvnoVia;
using UnityEngine;

public class ConfirmationPopup : MonoBehaviour
{
    [SerializeField]
    public SettingsScreen _settingsScreen;

    [SerializeField]
    public SplashScreen _splashScreen;

    public void OnCloseButton_Click()
    {
        gameObject.SetActive(false);
        _settingsScreen.gameObject.SetActive(false);
        _splashScreen.gameObject.SetActive(true);
        Messenger.Invoke("OnUiButtonClicked");
    }

    void OnEnable()
    {
        Messenger.Invoke("OnUiPanelDisplayed");
    }
}

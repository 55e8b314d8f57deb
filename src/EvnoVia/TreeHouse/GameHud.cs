/*
 * The tree house HUD hides the loading screen on Awake, and its exit button loads the island.
 */
using UnityEngine;

namespace EvnoVia.TreeHouse
{
    public class GameHud : MonoBehaviour
    {
        public void OnExitButton_Click()
        {
            LoadingScreen.Instance.Show("island", "");
            Messenger.Invoke("OnUiButtonClicked");
        }

        private void Awake()
        {
            LoadingScreen.Instance.Hide();
        }
    }
}

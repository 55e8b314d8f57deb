/*
 * On entering the cave, hides the loading screen, records the cave as the current location and
 * starts the "Enter Cave" conversation.
 */
using EvnoVia;
using UnityEngine;

namespace EvnoVia.Cave
{
    public class Game : MonoBehaviour
    {
        private void Awake()
        {
            LoadingScreen.Instance.Hide();
        }

        private void Start()
        {
            Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Player.CurrentLocation = LocationType.Cave;
            Singleton<StoryManager>.Instance.StartConversation("Enter Cave");
        }
    }
}

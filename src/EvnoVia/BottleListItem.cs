/*
 * One row in the bottle list: it shows the bottle's title, and a click asks the HUD notebook to go
 * forward to that bottle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    public class BottleListItem : MonoBehaviour
    {
        [SerializeField] public Text _titleText;
        
        MessageBottleType _bottleType;

        public void Init(MessageBottleType bottleType)
        {
            _titleText.text = Singleton<ApplicationManager>.Instance.MessageBottleDAO.Messages[bottleType].title;
            _bottleType = bottleType;
        }

        public void OnButton_Click()
        {
            Singleton<GameHud>.Instance.Notebook.Forward(_bottleType);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// A link in a notebook page that opens its address when clicked.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class TextLink : MonoBehaviour
    {
        [SerializeField]
        public Text _Text;

        private string m_uri;

        public void Init(string text, string uri)
        {
            _Text.text = text;
            m_uri = uri;
        }

        public void Click()
        {
            Application.OpenURL(m_uri);
            Messenger.Invoke("OnUiButtonClicked");
        }

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Click);
        }
    }
}

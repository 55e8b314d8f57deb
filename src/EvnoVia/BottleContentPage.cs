/*
 * Shows one message bottle's title and body on a notebook page, reading both from the
 * application's bottle data by bottle type. The body is built as child elements under the scroll
 * content. Enabling the page scrolls it to the top, and disabling it destroys those children, so
 * each Init fills an empty list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    public class BottleContentPage : MonoBehaviour
    {
        [Header("Internal References")]
        [SerializeField] public Text _titleText;
        [SerializeField] public RectTransform _scrollRectContentTranform;
        [SerializeField] public GameObject _backButton;
        [SerializeField] public GameObject _closeButton;

        [Header("Prefabs")]
        [SerializeField] public Text _contentTextPrefab;
        [SerializeField] public TextLink _textLinkPrefab;
        [SerializeField] public Image _contentImagePrefab;
        
        bool _allowBack;

        /// <summary>
        /// When allowBack is true only the back button is visible, otherwise only the close button.
        /// </summary>
        public void Init(MessageBottleType bottleType, bool allowBack)
        {
            var dao = Singleton<ApplicationManager>.Instance.MessageBottleDAO.Messages[bottleType];

            _titleText.text = dao.title;
            GenericUtils.GeneratePageContent(dao.description,
                "perspectives/" + bottleType.ToString(),
                _contentTextPrefab, _contentImagePrefab, _textLinkPrefab,
                _scrollRectContentTranform);

            _backButton.SetActive(allowBack);
            _closeButton.SetActive(!allowBack);
        }

        void OnEnable()
        {
            // Keeps x and sets y to 0, which is the top of the scroll content.
            _scrollRectContentTranform.anchoredPosition = new Vector2(_scrollRectContentTranform.anchoredPosition.x, 0f);
        }

        void OnDisable()
        {
            // Destroy takes effect after the frame, so childCount and the indices stay stable
            // while the loop runs.
            for (int i = 0; i < _scrollRectContentTranform.childCount; ++i)
                Destroy(_scrollRectContentTranform.GetChild(i).gameObject);
        }
    }
}

/*
 * Each time the object is enabled, the content's anchored y is set to zero and x is kept, so the
 * vertical scroll resets.
 */
using UnityEngine;

namespace EvnoVia
{
    public class ResetVerticalScrollBar : MonoBehaviour
    {
        private void OnEnable()
        {
            _scrollRectContentTranform.anchoredPosition = new Vector2(_scrollRectContentTranform.anchoredPosition.x, 0.0f);
        }

        [SerializeField]
        public RectTransform _scrollRectContentTranform;
    }
}

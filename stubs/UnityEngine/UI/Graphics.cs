// Stand-in for the Unity engine, written from what src/ calls: UI graphics, canvases and layout
// (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Stand-in extra: the alpha that the last CrossFadeAlpha fades to.</summary>
        public float crossFadeAlpha { get; private set; } = 1f;

        /// <summary>
        /// Records the target alpha at once and ignores duration and ignoreTimeScale; Unity fades
        /// the graphic's rendered alpha toward it over the given time.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => crossFadeAlpha = alpha;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;

        protected virtual void Update() { }
    }

    /// <summary>Keeps the horizontal position and moves the content by it.</summary>
    public class ScrollRect : UIBehaviour
    {
        float m_HorizontalNormalizedPosition;

        public RectTransform content { get; set; }
        public Vector2 velocity { get; set; }

        public float horizontalNormalizedPosition
        {
            get => m_HorizontalNormalizedPosition;
            set
            {
                m_HorizontalNormalizedPosition = Mathf.Clamp01(value);
                if (content && transform is RectTransform viewport)
                    content.anchoredPosition = new Vector2(-m_HorizontalNormalizedPosition * Mathf.Max(0, content.rect.width - viewport.rect.width),
                                                           content.anchoredPosition.y);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}

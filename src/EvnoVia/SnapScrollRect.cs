/*
 * Horizontal scroll view that snaps to its child items. Each child takes an equal slice of the
 * normalized horizontal position, with item i centred at (i + 0.5) / count. When a drag ends, a
 * coroutine waits until the scroll velocity falls below 200, then eases to the nearest item over
 * 0.25 seconds. A new drag stops both coroutines so user input takes over.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvnoVia
{
    public class SnapScrollRect : ScrollRect
    {
        public int NearestItem
        {
            get
            {
                // With four children at position 0.6: 0.6 * 4 - 0.5 = 1.9, which rounds to item 2;
                // the clamp keeps the ends in range, and -1 means there is no content.
                if (content && content.childCount > 0)
                    return Mathf.Clamp(value: Mathf.RoundToInt(horizontalNormalizedPosition * content.childCount - 0.5f),
                                       min: 0,
                                       max: content.childCount - 1);
                else
                    return -1;
            }
        }

        public void ScrollToItem(int index, bool smooth = true)
        {
            // Any running scroll is stopped first so two coroutines never write the position at
            // once.
            StopSmoothScroll();

            if (content && content.childCount > 0)
            {
                var scrollPosition = ItemIndexToScrollPosition(index);

                if (smooth)
                    _SmoothScrollCoroutine = StartCoroutine(CoSmoothScroll(scrollPosition));
                else
                    horizontalNormalizedPosition = scrollPosition;
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            StopSnap();
            StopSmoothScroll();
            base.OnBeginDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            // An earlier snap is not stopped here; OnBeginDrag stops it when the next drag starts.
            _SnapCoroutine = StartCoroutine(CoSnap());
        }

        protected override void Start()
        {
            base.Start();
            ScrollToItem(0, smooth: false);
        }

        private const float _SnapVelocityThreshold = 200.0f;
        private const float _SmoothScrollTime = 0.25f;

        private System.Collections.IEnumerator CoSnap()
        {
            // Comparing squared values avoids a square root: the threshold of 200 becomes 40000.
            while (velocity.sqrMagnitude > (_SnapVelocityThreshold * _SnapVelocityThreshold))
            {
                yield return null;
            }

            ScrollToItem(NearestItem);
        }

        private void StopSnap()
        {
            if (_SnapCoroutine != null)
            {
                StopCoroutine(_SnapCoroutine);
                _SnapCoroutine = null;
            }
        }

        private System.Collections.IEnumerator CoSmoothScroll(float targetScrollPosition)
        {
            var StartScrollPosition = horizontalNormalizedPosition;

            // The loop exits before the eased value reaches 1, so the assignment after it places
            // the view exactly on the target.
            for (float Timer = 0.0f; Timer < _SmoothScrollTime; Timer += Time.deltaTime)
            {
                var e = Easing.EaseInOut(Timer / _SmoothScrollTime);
                horizontalNormalizedPosition = Mathf.Lerp(StartScrollPosition, targetScrollPosition, e);
                yield return null;
            }

            horizontalNormalizedPosition = targetScrollPosition;
        }

        private void StopSmoothScroll()
        {
            if (_SmoothScrollCoroutine != null)
            {
                StopCoroutine(_SmoothScrollCoroutine);
                _SmoothScrollCoroutine = null;
            }
        }

        private float ItemIndexToScrollPosition(int index)
        {
            // Index 1 of 4 children gives 1.5 / 4 = 0.375.
            return (index + 0.5f) / content.childCount;
        }

        private Coroutine _SnapCoroutine;
        private Coroutine _SmoothScrollCoroutine;
    }
}

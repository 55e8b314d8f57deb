/*
 * Backpack button that opens and closes a fan of item buttons. Show and Hide set OPENING or
 * CLOSING, punch the button's scale, start each item button's tween and fire an Animator trigger.
 * Each item whose tween finishes sends "OnInventoryItemBtnAnimEnd". The state becomes OPEN or
 * CLOSED once as many reports as animated items have arrived. Use does nothing while OPENING or
 * CLOSING.
 */
using UnityEngine;

namespace EvnoVia
{
	public class InventoryButton : MonoBehaviour
	{
		[SerializeField] public InventoryItemButton[] _inventoryItemButtons;

		state_type m_state = state_type.STATE_CLOSED;
		/// <summary>
		/// Reports received in the current transition; it is reset to 0 when it reaches
		/// m_itemButtonInAnimationCount.
		/// </summary>
		int m_itemButtonCount = 0;
		/// <summary>
		/// Number of item buttons animated by the last Show; Hide waits for the same number of
		/// reports.
		/// </summary>
		int m_itemButtonInAnimationCount;

		public InventoryButton.state_type State { get => m_state; }

		public enum state_type
        {
			STATE_OPEN,
            STATE_CLOSED,
			STATE_CLOSING,
			STATE_OPENING
        }

		public void Use()
		{
			if (m_state == state_type.STATE_CLOSED) Show();
			else if (m_state == state_type.STATE_OPEN) Hide();
		}

		/// <summary>
		/// Switches only images: the button, each item button and the item button's first child.
		/// Clicking is switched separately.
		/// </summary>
		public void SetVisible(bool isVisible)
        {
			GetComponent<UnityEngine.UI.Image>().enabled = isVisible;
			for (int i = 0; i < _inventoryItemButtons.Length; ++i)
            {
				_inventoryItemButtons[i].GetComponent<UnityEngine.UI.Image>().enabled = isVisible;
				if (_inventoryItemButtons[i].transform.childCount > 0)
                {
					_inventoryItemButtons[i].transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled = isVisible;
                }
            }
        }

        private void Awake()
		{
			Messenger.AddListener("OnInventoryItemBtnAnimEnd", OnInventoryItemBtnAnimEndCb);
		}

		void Show()
		{
			m_state = state_type.STATE_OPENING;
			Animate();

			// Counts only the buttons for items in the backpack, since only those report an
			// animation end. If none are held, no report arrives, so the backpack is open at once.
			m_itemButtonInAnimationCount = 0;
			for (int i = 0; i < _inventoryItemButtons.Length; ++i)
			{
				if (_inventoryItemButtons[i].IsInBackpack)
				{
					_inventoryItemButtons[i].Show();
					m_itemButtonInAnimationCount++;
				}
			}
			if (m_itemButtonInAnimationCount == 0)
				m_state = state_type.STATE_OPEN;

			GetComponent<Animator>().SetTrigger("Show");

			AudioController.Play("sfx_backpack_open");
		}

		void Hide()
		{
			m_state = state_type.STATE_CLOSING;
			Animate();

			for (int i = 0; i < _inventoryItemButtons.Length; ++i)
				_inventoryItemButtons[i].Hide();
			// An empty backpack gets no reports either, so it is closed at once.
			if (m_itemButtonInAnimationCount == 0)
				m_state = state_type.STATE_CLOSED;

			GetComponent<Animator>().SetTrigger("Hide");

			AudioController.Play("sfx_backpack_close");
		}

		void Animate()
		{
			// A running tween is stopped and the x scale is set to 1.1 before the new punch
			// starts.
			if (iTween.Count(this.gameObject) > 0)
			{
				iTween.Stop(this.gameObject);
				this.transform.localScale = new Vector3(1.1f, 1f, 1f);
			}

			iTween.PunchScale(this.gameObject, iTween.Hash("amount", new Vector3(0.25f, 0.25f, 0.25f), "time", 1.0f, "name", UnityEngine.Random.Range(0, int.MaxValue).ToString()));
		}

		void OnInventoryItemBtnAnimEndCb()
		{
			// Example: with three held items the count is 3, so the third report turns OPENING
			// into OPEN and resets the counter.
			m_itemButtonCount++;
			if (m_itemButtonCount == m_itemButtonInAnimationCount)
			{
				m_itemButtonCount = 0;
				if (m_state == state_type.STATE_CLOSING)
					m_state = state_type.STATE_CLOSED;
				else if (m_state == state_type.STATE_OPENING)
					m_state = state_type.STATE_OPEN;
			}
		}
	}
}

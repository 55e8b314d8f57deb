/*
 * One item button in the backpack fan. Show tweens it outward by a launch vector, and Hide tweens
 * it back by the opposite vector; each sends "OnInventoryItemBtnAnimEnd" when its tween completes.
 * The Button's enabled flag is the shown state. Show runs only while the flag is off, and the flag
 * is turned on only when the outward tween completes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(RectTransform))]
	public class InventoryItemButton : MonoBehaviour
	{
		[SerializeField] public float _time = 0.5f;
		[SerializeField] public float _launchAngle;
		[SerializeField] public float _launchDistance = 100f;
		[SerializeField] public float _showDelay;
		[SerializeField] public float _hideDelay;

		[SerializeField] public ItemType _requiredItem;

		Vector2	m_launchVec = Vector2.zero;
		Vector3 m_positionIni = Vector3.zero;

		public ItemType RequiredItem { get => _requiredItem; }

		public bool IsInBackpack
		{
			// Checks the story manager's inventory, so it is true only while the required item is
			// held.
			get { return Singleton<StoryManager>.Instance.Inventory.Contains(RequiredItem); }
		}

		public void Show()
		{
			// Skip items out of the backpack
			if (GetComponent<Button>().enabled == true)
				return;

			iTween.MoveBy(this.gameObject, iTween.Hash(
				"delay", _showDelay,
				"amount", new Vector3(m_launchVec.x, m_launchVec.y, 0f),
				"time", _time, "easetype", iTween.EaseType.easeOutBack,
				"oncomplete", "OnShowCompleteCb", "oncompletetarget", this.gameObject));
		}

		public void Hide()
		{
			// Skip items out of the backpack
			if (GetComponent<Button>().enabled == false)
				return;

			// Disabled at once, so a second Hide before the tween ends returns early.
			GetComponent<Button>().enabled = false;

			iTween.MoveBy(this.gameObject, iTween.Hash(
				"delay", _hideDelay,
				"amount", new Vector3(-m_launchVec.x, -m_launchVec.y, 0f),
				"time", _time, "easetype", iTween.EaseType.easeInBack,
				"oncomplete", "OnHideCompleteCb", "oncompletetarget", this.gameObject));
		}

		public void Clear()
		{
			iTween.Stop(this.gameObject);
			this.transform.position = m_positionIni;
		}

		public void OnShowCompleteCb()
		{
			iTween.PunchScale(this.gameObject, iTween.Hash(
				"amount", new Vector3(0.02f, 0.02f, 0.02f),
				"time", 1.0f, "name", UnityEngine.Random.Range(0, int.MaxValue).ToString()));

			GetComponent<Button>().enabled = true;
			Messenger.Invoke("OnInventoryItemBtnAnimEnd");
		}

		public void OnHideCompleteCb()
		{
			GetComponent<Button>().enabled = false;
			Messenger.Invoke("OnInventoryItemBtnAnimEnd");
		}

		private void Awake()
		{
			// Start position that Clear returns to after stopping tweens.
			m_positionIni = this.transform.position;

			// The distance scales with screen height against 1200, then the vector is rotated by
			// _launchAngle about Z. Example: distance 100 at a height of 600 gives (50, 0), and an
			// angle of 90 turns it into (0, 50).
			m_launchVec = new Vector2(_launchDistance * (Screen.height / 1200f), 0f);
			m_launchVec = Quaternion.Euler(0f, 0f, _launchAngle) * m_launchVec;
		}
	}
}

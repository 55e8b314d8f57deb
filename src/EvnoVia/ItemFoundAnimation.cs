/*
 * Plays the pickup effect when "OnItemFound" arrives with a world position and an item type. The
 * item's sprite appears at that point on the canvas and scales up from zero. It then moves to the
 * middle of the backpack and disappears, and the backpack gets a scale punch. Each phase waits
 * until the image has no running iTween. Item types without a sprite in the list are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
	public class ItemFoundAnimation : MonoBehaviour
	{
		[System.Serializable]
		public class ItemFoundInfo
		{
			public ItemType itemType;
			public Sprite sprite;
		}

		[SerializeField] public List<ItemFoundAnimation.ItemFoundInfo> _itemFoundInfoList = new List<ItemFoundInfo>();

		[SerializeField] public RectTransform _canvasRectTransform;
		[SerializeField] public RectTransform _backpackRectTransform;
		[SerializeField] public Image _itemImage;

		Dictionary<ItemType, Sprite> m_itemTypeToSprite = new Dictionary<ItemType, Sprite>();

		public void OnItemFoundCb(Vector3 mapPosition, ItemType itemType)
		{
			if (!m_itemTypeToSprite.ContainsKey(itemType))
				return;

			_itemImage.sprite = m_itemTypeToSprite[itemType];
			_itemImage.rectTransform.localScale = new Vector3(0f, 0f, 0f);
			_itemImage.gameObject.SetActive(true);
			_itemImage.GetComponent<RectTransform>().anchoredPosition = GenericUtils.WorldToCanvasPosition(mapPosition, _canvasRectTransform);

			StartCoroutine(UpdateAnimation());
		}

		/// <summary>
		/// Called by the ValueTo tween on each update with the interpolated position.
		/// </summary>
		public void OnUpdateValueTo(Vector2 position)
		{
			_itemImage.rectTransform.anchoredPosition = position;
		}

		private void Awake()
		{
			// Add throws if two entries share an item type, so each type may appear only once in
			// the list.
			foreach (ItemFoundAnimation.ItemFoundInfo itemInfo in _itemFoundInfoList)
				m_itemTypeToSprite.Add(itemInfo.itemType, itemInfo.sprite);
		}

		void OnEnable()
		{
			Messenger<Vector3, ItemType>.AddListener("OnItemFound", OnItemFoundCb);
		}

		void OnDisable()
		{
			Messenger<Vector3, ItemType>.RemoveListener("OnItemFound", OnItemFoundCb);
		}

		IEnumerator UpdateAnimation()
		{
			iTween.ScaleTo(_itemImage.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.35f, "easetype", iTween.EaseType.easeOutBack));
			while (iTween.Count(_itemImage.gameObject) > 0)
				yield return null;

			Vector3[] corners = new Vector3[4];
			_backpackRectTransform.GetWorldCorners(corners);
			for (int i = 0; i < corners.Length; ++i)
				corners[i] = _canvasRectTransform.InverseTransformVector(corners[i]);

			// Backpack midpoint: x halfway between corners 0 and 2, y halfway between corners 0
			// and 1, given the bottom-left, top-left, top-right, bottom-right order of
			// GetWorldCorners.
			Vector2 targetPostion = new Vector2((corners[2].x - corners[0].x) * 0.5f + corners[0].x, (corners[1].y - corners[0].y) * 0.5f + corners[0].y);
			// Subtracts half the canvas size to move from corner-based to centre-based
			// coordinates. Example: x 200 on an 800-wide canvas becomes -200.
			targetPostion = new Vector2(-_canvasRectTransform.rect.width * 0.5f + targetPostion.x, -_canvasRectTransform.rect.height * 0.5f + targetPostion.y);
			iTween.ValueTo(_itemImage.gameObject, iTween.Hash(
				"from", _itemImage.rectTransform.anchoredPosition,
				"to", targetPostion,
				"time", 0.75f, "easetype", iTween.EaseType.easeInBack,
				"onupdatetarget", this.gameObject, "onupdate", "OnUpdateValueTo"));

			while (iTween.Count(_itemImage.gameObject) > 0)
				yield return null;

			_itemImage.gameObject.SetActive(false);
			iTween.PunchScale(_backpackRectTransform.gameObject, iTween.Hash("amount", new Vector3(0.25f, 0.25f, 0.25f), "time", 1.0f));
		}
	}
}

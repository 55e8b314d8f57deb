/*
 * Spawns XP reward tokens as children of its own RectTransform. The start point comes from a
 * screen or world position converted to canvas coordinates. The target point is computed once in
 * Start from _targetRectTransform. Each new reward is tracked in ActiveRewards until its OnDestroy
 * removes it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvnoVia
{
	public class XpRewardFactory : Singleton<XpRewardFactory>
	{
		/// <summary>
		/// The two overloads differ only in how the starting position is converted to the canvas.
		/// </summary>
		public void Create(int xp, Vector2 screenPosition)
		{
			XpReward xpReward = Instantiate(_xpRewardPrefab);
			xpReward.GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>(), false);

			xpReward.Init(xp, GenericUtils.ScreenToCanvasPosition(screenPosition, _canvasRectTransform), m_targetAnchoredPosition, _particleSystem);
			ActiveRewards.Add(xpReward);
		}

		public void Create(int xp, Vector3 worldPosition)
		{
			XpReward xpReward = Instantiate(_xpRewardPrefab);
			xpReward.GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>(), false);
			xpReward.Init(xp, GenericUtils.WorldToCanvasPosition(worldPosition, _canvasRectTransform), m_targetAnchoredPosition, _particleSystem);
			ActiveRewards.Add(xpReward);
		}

		void Start()
		{
			Vector3[] corners = new Vector3[4];
			_targetRectTransform.GetWorldCorners(corners);
			for (int index = 0; index < corners.Length; index ++)
			{
				corners[index] = _canvasRectTransform.InverseTransformVector(corners[index]);
			}

			// Centre of the target rect: x is the midpoint of corners 0 and 2, and y the midpoint
			// of corners 0 and 1 (bottom-left, top-left, top-right order).
			m_targetAnchoredPosition = new Vector2((corners[2].x - corners[0].x) * .5f + corners[0].x, (corners[1].y - corners[0].y) * .5f + corners[0].y);
			// Shifts the point by half the canvas size; for example, a canvas 800 wide with centre
			// x 700 gives 300.
			m_targetAnchoredPosition = new Vector2(-_canvasRectTransform.rect.width * .5f + m_targetAnchoredPosition.x, -_canvasRectTransform.rect.height * .5f + m_targetAnchoredPosition.y);
		}

		public readonly List<XpReward> ActiveRewards = new List<XpReward>();

		[SerializeField]
		public RectTransform _canvasRectTransform;
		[SerializeField]
		public XpReward _xpRewardPrefab;
		[SerializeField]
		public RectTransform _targetRectTransform;
		[SerializeField]
		public ParticleSystem _particleSystem;

		private Vector2 m_targetAnchoredPosition = Vector2.zero;
	}
}

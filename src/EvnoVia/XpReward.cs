/*
 * Animates one XP token across the canvas, then adds its XP to the XP bar and destroys itself.
 * Init sets the start state and launches the coroutine. iTween updates the move and rotate speeds
 * through the two callbacks, while the coroutine steers the heading toward the target. OnDestroy
 * removes the token from the factory's ActiveRewards.
 */
using UnityEngine;
using System.Collections;

namespace EvnoVia
{
	[RequireComponent(typeof(RectTransform))]
	public class XpReward : MonoBehaviour
	{

		public void Init(int xp, Vector2 fromAnchoredPosition, Vector2 toAnchoredPosition, ParticleSystem particleSystem)
		{
			m_xp = xp;

			m_particleSystem = particleSystem;

			m_toAnchoredPosition = toAnchoredPosition;

			// Starts at zero scale; the coroutine then pops it up to full size.
			GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
			GetComponent<RectTransform>().anchoredPosition = fromAnchoredPosition;

			// The first heading points away from the target, so the token curves around before
			// homing in.
			m_moveDir = (fromAnchoredPosition - toAnchoredPosition).normalized;
			StartCoroutine(UpdateAnimation());
		}

		public void OnMoveSpeedUpdateTo(float moveSpeed)
		{
			m_moveSpeed = moveSpeed;
		}

		public void OnRotateSpeedUpdateTo(float rotateSpeed)
		{
			m_rotateSpeed = rotateSpeed;
		}

		private void OnDestroy()
		{
			Singleton<XpRewardFactory>.Instance.ActiveRewards.Remove(this);
		}

		IEnumerator UpdateAnimation()
		{
			AudioController.Play("0024_objective_achieved_03");

			iTween.Stop(gameObject);
			m_particleSystem.GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
			m_particleSystem.gameObject.SetActive(true);
			m_particleSystem.Stop();
			m_particleSystem.Play();

			iTween.ScaleTo(gameObject, iTween.Hash(	"scale", new Vector3(1, 1, 1), 
												"time", .25f, 
												"easetype", iTween.EaseType.easeOutBack));

			// Move speed eases from 150 to 1500 units per second over one second.
			iTween.ValueTo(gameObject, iTween.Hash(	"from", 150f,
													"to", MAX_MOVE_SPEED,
													"time", 1f,
													"easetype", iTween.EaseType.easeInCirc,
													"onupdatetarget", gameObject,
													"onupdate", "OnMoveSpeedUpdateTo"));

			// After a 1.5 s delay, the turn rate rises from 250 to 750 degrees per second over
			// 0.25 s, which tightens the curve.
			iTween.ValueTo(gameObject, iTween.Hash(	"from", ROTATE_SPEED,
													"to", 750f,
													"delay", 1.5f,
													"time", .25f,
													"easetype", iTween.EaseType.linear,
													"onupdatetarget", gameObject,
													"onupdate", "OnRotateSpeedUpdateTo"));

			m_rotateSpeed = ROTATE_SPEED;
			bool isTargetReached = false;
			bool isTargetLocked = false;

			while (!isTargetReached)
			{
				if(!isTargetLocked)
				{
					float angle = Vector2.Angle(m_toAnchoredPosition - GetComponent<RectTransform>().anchoredPosition, m_moveDir);

					// Turns at most m_rotateSpeed degrees per second. Once one frame's turn covers
					// the remaining angle, the heading locks and is no longer updated.
					float rotAmount = Time.deltaTime * m_rotateSpeed;
					if(rotAmount > angle)
					{
						isTargetLocked = true;
						rotAmount = angle;
					}

					m_moveDir = Quaternion.AngleAxis(rotAmount, Vector3.forward) * m_moveDir;
				}

				// Arrival is declared once this frame's step reaches within 60 units of the
				// target. For example, at 1500 units/s and 60 fps the step is 25, so the token
				// stops once the distance is 85 or less.
				if(Time.deltaTime * m_moveSpeed >= Vector2.Distance(GetComponent<RectTransform>().anchoredPosition, m_toAnchoredPosition) - TARGET_DETECTION_ERROR_MARGIN)
				{
					isTargetReached = true;
				}
				else
				{
					GetComponent<RectTransform>().anchoredPosition += m_moveDir * Time.deltaTime * m_moveSpeed;
				}

				yield return null;
			}
			
			// A second particle burst plays at the target point.
			m_particleSystem.GetComponent<RectTransform>().anchoredPosition = m_toAnchoredPosition;
			m_particleSystem.gameObject.SetActive(true);
			m_particleSystem.Stop();
			m_particleSystem.Play();

			Singleton<XpBar>.Instance.AddXP(m_xp);
			Destroy(gameObject);
		}

		private int m_xp;
		private Vector2 m_moveDir = new Vector2(0, -1);

		private Vector2 m_toAnchoredPosition = Vector2.zero;
		private float m_moveSpeed;

		private float m_rotateSpeed;

		private ParticleSystem m_particleSystem;
		private const float MAX_MOVE_SPEED = 1500f;
		private const float ROTATE_SPEED = 250f;

		private const float TARGET_DETECTION_ERROR_MARGIN = 60f;
	}
}

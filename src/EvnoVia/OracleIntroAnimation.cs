/*
 * Plays the guide's opening scene. It disables player controls and the HUD, triggers the greeting
 * and turns the player toward the guide. It then waits for an animator state exit, walks the guide
 * to _walkToPlayerWP and waits for another exit. Finally it starts the "Introduction" conversation
 * and shows the HUD again. The component stays registered as a state-exit listener on the guide
 * from Start until OnDestroy.
 */
using UnityEngine;
using System.Collections;

namespace EvnoVia
{
	public class OracleIntroAnimation : MonoBehaviour, IStateMachineListener
	{
		public void Play()
		{
			StartCoroutine(PlayCo());
		}

		public void OnStateExit()
		{
			m_isStateExit = true;
		}

		void Start()
		{
			Singleton<CharacterLookup>.Instance.Guide.AddStateMachineListener(this);
		}

		void OnDestroy()
		{
			Singleton<CharacterLookup>.Instance.Guide.RemoveStateMachineListener(this);
		}

		IEnumerator PlayCo()
		{
			// Waits one frame before taking over the controls and HUD.
			yield return null;

			Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled(false);
			Singleton<GameHud>.Instance.HideHud();

			Singleton<CharacterLookup>.Instance.Guide.Greet();

			yield return new WaitForSeconds(0.75f);

			Singleton<CharacterLookup>.Instance.Player.LookAt(Singleton<CharacterLookup>.Instance.Guide.transform.position);

			while(!m_isStateExit)
			{
				yield return null;
			}
			// Reset so the next wait needs a fresh state exit.
			m_isStateExit = false;

			Singleton<CharacterLookup>.Instance.Guide.FollowWayPoints(_oracleWalkSpeed, new Transform[] { _walkToPlayerWP });
			while(!m_isStateExit)
			{
				yield return null;
			}
			m_isStateExit = false;

			Singleton<StoryManager>.Instance.StartConversation("Introduction");
			Singleton<GameHud>.Instance.ShowHud();
		}

		[Header("External References")]
		[SerializeField]
		public Transform _walkToPlayerWP;

		[Header("Parameters")]
		[SerializeField]
		public float _oracleWalkSpeed = 0.7f;

		private bool m_isStateExit = false;
	}
}

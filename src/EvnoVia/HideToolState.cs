/*
 * Shows nothing itself; when the animator leaves this state, hides the configured tool and
 * releases one tool use.
 */
using UnityEngine;

namespace EvnoVia
{
	public class HideToolState : StateMachineBehaviour
	{
		[SerializeField] public ItemType _Tool;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			Singleton<CharacterLookup>.Instance.Player.HideTool( _Tool );
		}
	}
}

/*
 * Shows the configured tool object on the player as soon as the animator enters this state.
 */
using UnityEngine;

namespace EvnoVia
{
	public class ShowToolState : StateMachineBehaviour
	{
		[SerializeField] public ItemType _Tool;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			Singleton<CharacterLookup>.Instance.Player.ShowTool( _Tool );
		}
	}
}

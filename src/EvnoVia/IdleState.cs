using UnityEngine;
using System.Collections.Generic;

namespace EvnoVia
{
	public class IdleState : StateMachineBehaviour
	{
		[SerializeField]
		public List<int> _skipIdleAnimIndex = new List<int>();

		public override void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
		{
			// Trigger different idle determined randomly by the script when near the end of the idle state and not in transition
			if ( !animator.IsInTransition( layerIndex ) && stateInfo.normalizedTime >= 0.9f && !animator.GetBool( "isTalking" ) )
			{
				int i = -1;
				do
				{
					// The integer overload excludes the upper bound, so indices run 2 to 7;
					// skipping all six never ends the loop.
					i = Random.Range( 2, 8 );
				} while( _skipIdleAnimIndex.Contains( i ) );

				// Builds trigger names such as "Idle_003"; indices from 10 up would give
				// "Idle_0010".
				animator.SetTrigger( "Idle_00" + i );
			}
		}
	}
}

/*
 * When this animator state exits, it calls the guide's OnAnimatorStateExitCb, which passes the
 * exit on to registered listeners.
 */
using UnityEngine;

namespace EvnoVia
{
	public class OracleWalkState : StateMachineBehaviour
	{
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			Singleton<CharacterLookup>.Instance.Guide.OnAnimatorStateExitCb();
		}
	}
}

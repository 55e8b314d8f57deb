/*
 * When this animator state exits, it calls the guide's OnAnimatorStateExitCb, which notifies every
 * registered listener.
 */
using UnityEngine;

namespace EvnoVia
{
	public class OracleGreetingsState : StateMachineBehaviour
	{
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			Singleton<CharacterLookup>.Instance.Guide.OnAnimatorStateExitCb();
		}
	}
}

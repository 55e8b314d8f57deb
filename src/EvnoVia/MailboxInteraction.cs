/*
 * Plays a bump animation before the base activation, then fires the flag animator trigger and
 * starts the "Mailbox" conversation.
 */
using UnityEngine;

namespace EvnoVia
{
	public class MailboxInteraction : Interaction
	{
		public override void Activate()
		{
			PlayBumpAnim();
			
			base.Activate();

			_FlagAnimator.SetTrigger("Flag");

			Singleton<StoryManager>.Instance.StartConversation("Mailbox");
		}

		[SerializeField]
		public Animator _FlagAnimator;
	}
}

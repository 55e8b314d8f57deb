/*
 * Catches the linked firefly and disables this interaction only when the inventory holds a net;
 * otherwise it starts the missing-net conversation.
 */
using UnityEngine;

namespace EvnoVia
{
	public class FireflyInteraction : Interaction
	{
		public override void Activate()
		{
			base.Activate();

			if(Singleton<StoryManager>.Instance.Inventory.Contains(ItemType.Net))
			{
				_Firefly.Catch();
				SetInteractionEnabled(false);
			}
			else
			{
				Singleton<StoryManager>.Instance.StartConversation("Missing Gadget: Net");
			}
		}

		[SerializeField]
		public Firefly _Firefly;
	}
}

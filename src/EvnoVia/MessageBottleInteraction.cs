/*
 * Starts the bottle's catch sequence and disables this interaction when the inventory holds a
 * fishing rod; otherwise it starts the missing-rod conversation.
 */
using UnityEngine;

namespace EvnoVia
{
	public class MessageBottleInteraction : Interaction
	{
		public override void Activate()
		{
			base.Activate();

			if(Singleton<StoryManager>.Instance.Inventory.Contains(ItemType.FishingRod))
			{
				_Bottle.Catch();
				SetInteractionEnabled(false);
			}
			else
			{
				Singleton<StoryManager>.Instance.StartConversation("Missing Gadget: FishingRod");
			}
		}

		[SerializeField]
		public MessageBottle _Bottle;
	}
}

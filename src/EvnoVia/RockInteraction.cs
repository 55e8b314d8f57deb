/*
 * Cracks the linked rock and disables this interaction only when the hammer, crystal-placement and
 * crystal-listening checks all pass; otherwise it starts the conversation for the first check that
 * fails, in that order.
 */
using UnityEngine;

namespace EvnoVia
{
	public class RockInteraction : Interaction
	{
		public override void Activate()
		{
			base.Activate();

			// The rock at index 0 can be cracked without a hammer.
			bool hasHammer = _Rock.RockIndex == 0 || Singleton<StoryManager>.Instance.Inventory.Contains(ItemType.Hammer);
			// True when every collected rock index is also a placed crystal; for example,
			// collected {0,1} with placed {0} fails.
			bool hasEquippedCrystals = Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.PlacedCrystals.IsSupersetOf(Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.CollectedRocks);
			// Compares counts only: there must be at least as many played clips as placed
			// crystals.
			bool hasPlayedCrystals = Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.PlayedClips.Count >= Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.PlacedCrystals.Count;

			if(hasHammer && hasEquippedCrystals && hasPlayedCrystals)
			{
				_Rock.Crack();
				SetInteractionEnabled(false);
			}
			else if(!hasEquippedCrystals)
			{
				Singleton<StoryManager>.Instance.StartConversation("Carrying Crystal");
			}
			else if(!hasPlayedCrystals)
			{
				Singleton<StoryManager>.Instance.StartConversation("Unlistened Crystal");
			}
			else
			{
				Singleton<StoryManager>.Instance.StartConversation("Missing Gadget: Hammer");
			}
		}

		[SerializeField]
		public Rock _Rock;
	}
}

/*
 * On activation, opens the guide hut panel and sets the story variable "$openedHutPanel" to "1".
 */
using UnityEngine;

namespace EvnoVia
{
	public class GuideHutInteraction : Interaction
	{
		public override void Activate()
		{
			base.Activate();

			_GuideHutPanel.Open();
			StoryManager.DAO.Variables["$openedHutPanel"] = "1";
		}

		[SerializeField]
		private GuideHutPanel _GuideHutPanel;
	}
}

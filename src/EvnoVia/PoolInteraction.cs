/*
 * Activating disables player controls, shows the pool loading screen and logs a "Visit" analytics
 * event for the pool.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace EvnoVia
{
	public class PoolInteraction : Interaction
	{
		public override void Activate()
		{
			base.Activate();

			Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled(false);
			LoadingScreen.Instance.Show("pool", "Entering pool...");

			Analytics.CustomEvent("Visit", new Dictionary<string, object>
			{
				{"Location", "Pool"} 
			});
		}

		void Start()
		{
			// Checked once in Start: with no collected rocks, the interaction begins disabled.
			if(Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Pool.CollectedRocks.Count == 0)
			{
				SetInteractionEnabled(false);
			}
		}
	}
}

/*
 * When activated, disables player controls, shows the cave loading screen and logs a "Visit"
 * analytics event with the location set to "Cave".
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace EvnoVia
{
	public class CaveInteraction : Interaction
	{
		public override void Activate()
		{
			base.Activate();

			Singleton<CharacterLookup>.Instance.Player.SetControlsEnabled(false);
			LoadingScreen.Instance.Show("cave", "Entering cave...");

			Analytics.CustomEvent("Visit", new Dictionary<string, object>
			{
				{"Location", "Cave"} 
			});
		}	
	}
}

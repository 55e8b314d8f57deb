/*
 * When a collider enters the trigger, adds the map pin name that matches the configured location
 * type to the discovered pins.
 */
using UnityEngine;

namespace EvnoVia
{
	public class LocationInteractionTrigger : InteractionTrigger
	{
		protected override void OnTriggerEnter(Collider coll)
		{
			base.OnTriggerEnter(coll);

			// Any location type not listed in this switch adds no pin.
			switch(_locationType)
			{
				case LocationType.Cave:
					UnlockLocation("Cave");
					break;

				case LocationType.GuideHut:
					UnlockLocation("Guide's Hut");
					break;

				case LocationType.Pool:
					UnlockLocation("Rockpool");
					break;
			}
		}

		bool UnlockLocation(string name)
		{
			// Returns the result of Add; the caller above does not use it.
			return MapPanel.DAO.DiscoveredPins.Add(name);
		}

		[SerializeField]
		public LocationType _locationType;
	}
}

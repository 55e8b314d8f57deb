/*
 * Holds the guide's scene waypoints: the home point, the intro start point, and the ordered track
 * it walks from the landing zone to home after the introduction.
 */
using UnityEngine;

namespace EvnoVia
{
	public class OracleWaypointManager : MonoBehaviour
	{
		[SerializeField]
		public Transform _homeWP;

		[SerializeField]
		public Transform _introWP;

		[SerializeField]
		public Transform[] _fromLandingZoneToHomeTrack;

		public Transform HomeWP
		{
			get { return _homeWP; }
		}

		public Transform IntroWP
		{
			get { return _introWP; }
		}

		public Transform[] FromLandingZoneToHomeTrack
		{
			get {return _fromLandingZoneToHomeTrack; }
		}
	}
}

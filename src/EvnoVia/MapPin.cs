/*
 * Map marker for a named place or a mission objective. UpdateUI picks the icon and shows the name
 * only once the place is discovered. It places the pin by converting the waypoint's world position
 * to map coordinates. Selecting the pin hands it to the active map panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
	public class MapPin : MonoBehaviour
	{
		[SerializeField] public Sprite  _Icon;
		[SerializeField] public Sprite  _UndiscoveredIcon;
		[SerializeField] public string  _Name;
		[SerializeField] public string  _Description;
		[SerializeField] public Transform _LocationWP;

		[SerializeField] public Image   _IconImage;
		[SerializeField] public Text    _LabelText;

		public Sprite	Icon { get => _Icon; }
		public Sprite UndiscoveredIcon { get => _UndiscoveredIcon; }
		public string	Name { get => _Name; }
		public string	Description { get => _Description; }

		/// <summary>
		/// An empty or null name is never discovered, whatever the saved list holds.
		/// </summary>
		public bool		IsDiscovered { get => !string.IsNullOrEmpty(Name) && MapPanel.DAO.DiscoveredPins.Contains(Name); }
		public bool		IsMission { get; private set; }
		public Transform	LocationWP { get => _LocationWP; }

		/// <summary>
		/// Replaces the name, description and waypoint with the objective's values and marks the
		/// pin as a mission.
		/// </summary>
		public void SetupAsMissionObjective(string mission, MissionObjective objective)
		{
			_Name = mission;
			_Description = objective.Description;
			_LocationWP = objective.Target.transform;

			IsMission = true;
		}

		public void Select()
		{
			MapPanel.ActiveMap.SelectPin(this);

			Messenger.Invoke("OnUiButtonClicked");
		}

		public void UpdateUI()
		{
			// The undiscovered icon is used only when the pin is undiscovered and that icon is set.
			_IconImage.sprite = !IsDiscovered && _UndiscoveredIcon != null ? _UndiscoveredIcon : _Icon;
			_LabelText.text = IsDiscovered ? Name : "";
			GetComponent<RectTransform>().anchoredPosition = MapPanel.ConvertWorldToMapPosition(LocationWP.position);
		}
	}
}

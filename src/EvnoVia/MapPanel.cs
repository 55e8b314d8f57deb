using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// Island map with a pin per place and per open mission objective. It shows itself when its
    /// object is activated.
    /// </summary>
    public class MapPanel : ClosablePanel
    {
        [SerializeField]
        public RectTransform _Map;

        /// <summary>
        /// The island's extent that the map covers: x and y are the world x and z.
        /// </summary>
        [SerializeField]
        public Rect _WorldBounds;

        [SerializeField]
        public MapPin _MissionPinPrefab;

        [SerializeField]
        public Text _PinNameText;

        [SerializeField]
        public Text _PinDescriptionText;

        public static PlayerSessionDAO.MapDAO DAO
        {
            get { return ApplicationManager.Instance.PlayerSessionDAO.Map; }
        }

        public static MapPanel ActiveMap { get; private set; }

        /// <summary>
        /// The result is relative to the map's centre, for pins anchored there.
        /// </summary>
        public static Vector2 ConvertWorldToMapPosition(Vector3 worldPosition)
        {
            Rect bounds = ActiveMap._WorldBounds;
            Rect map = ActiveMap._Map.rect;
            return new Vector2(((worldPosition.x - bounds.x) / bounds.width - .5f) * map.width, ((worldPosition.z - bounds.y) / bounds.height - .5f) * map.height);
        }

        public void SelectPin(MapPin pin)
        {
            _PinNameText.text = pin.Name;
            _PinDescriptionText.text = pin.Description;
        }

        /// <summary>
        /// Mission pins are made afresh on every show, so they follow the objectives still open.
        /// </summary>
        private void OnEnable()
        {
            ActiveMap = this;

            foreach (MapPin pin in _Map.GetComponentsInChildren<MapPin>())
            {
                if (pin.IsMission)
                {
                    Destroy(pin.gameObject);
                }
                else
                {
                    pin.UpdateUI();
                }
            }

            foreach (var open in MissionManager.Instance.OpenObjectives)
            {
                MapPin pin = Instantiate(_MissionPinPrefab, _Map);
                pin.SetupAsMissionObjective(open.Mission, open.Objective);
                pin.UpdateUI();
            }

            Show();
        }
    }
}

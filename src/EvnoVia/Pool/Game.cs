/*
 * Controls the pool scene as a singleton. On Start it records the location, shows the crystals
 * that were already placed and runs an intro coroutine that plays at most one conversation and
 * then places any newly earned crystals with a splash. A crystal's id is its child index under
 * _Crystals, and the last child is the SOS crystal. PlacedCrystals only ever grows here; later
 * calls never remove entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvnoVia.Pool
{
    public class Game : Singleton<Game>
    {
        public static PlayerSessionDAO.PoolDAO DAO
        {
            get
            {
                return ApplicationManager.Instance.PlayerSessionDAO.Pool;
            }
        }

        public bool SosCrystalUnlocked
        {
            get
            {
                // With five crystal children, the SOS crystal unlocks after four clips have been
                // played, or at once when ForceAllPlayed is set.
                return DAO.ForceAllPlayed || SyncWithYourBreathing.PlayedClipCount >= _Crystals.childCount - 1;
            }
        }

        public bool SosCrystalPlaced
        {
            get
            {
                return SosCrystalUnlocked && DAO.PlacedCrystals.Contains(_Crystals.childCount - 1);
            }
        }

        [SerializeField]
        public RippleSharp _Ripples;

        [SerializeField]
        public Transform _Crystals;

        [SerializeField]
        public AudioSource _SplashSfx;

        private void Awake()
        {
            // This call registers the singleton before the loading screen is hidden.
            base.Awake();
            LoadingScreen.Instance.Hide();
        }

        private void Start()
        {
            ApplicationManager.Instance.PlayerSessionDAO.Player.CurrentLocation = LocationType.Pool;

            for (int i = 0; i < _Crystals.childCount; ++i)
            {
                // Child index i is checked against the stored crystal ids, so placed crystals show
                // without effects on entry.
                _Crystals.GetChild(i).gameObject.SetActive(DAO.PlacedCrystals.Contains(i));
            }

            StartCoroutine(CoIntro());
        }

        private IEnumerator CoIntro()
        {
            // The branches exclude each other: first the first-visit conversation, then pending
            // crystals (some collected rock not yet placed), then the SOS conversation.
            if (!StoryManager.Instance.IsConversationDisplayed("Enter Pool (First Time)"))
            {
                StoryManager.Instance.StartConversation("Enter Pool (First Time)");

                yield return new WaitForConversation();

                PlaceNewCrystals();
            }
            else if (!DAO.PlacedCrystals.IsSupersetOf(DAO.CollectedRocks))
            {
                StoryManager.Instance.StartConversation("Enter Pool (New Crystal)");

                yield return new WaitForConversation();

                PlaceNewCrystals();
            }
            else if (!StoryManager.Instance.IsConversationActive && SosCrystalUnlocked && !DAO.PlacedCrystals.Contains(_Crystals.childCount - 1))
            {
                StoryManager.Instance.StartConversation("SOS Crystal");

                yield return new WaitForConversation();

                PlaceNewCrystals(isSos: true);
            }
        }

        private void PlaceNewCrystals(bool isSos = false)
        {
            // The set starts from every collected rock, and adding to PlacedCrystals keeps
            // crystals that were placed earlier.
            var newPlacedCrystals = new HashSet<int>(DAO.CollectedRocks);

            // Once the SOS flag is stored, every later call places the SOS index again, even
            // without isSos.
            if (isSos || DAO.SosCrystalPlaced)
            {
                newPlacedCrystals.Add(_Crystals.childCount - 1);
                DAO.SosCrystalPlaced = true;
            }

            foreach (int crystal in newPlacedCrystals)
            {
                DAO.PlacedCrystals.Add(crystal);
            }

            for (int i = 0; i < _Crystals.childCount; ++i)
            {
                var crystal = _Crystals.GetChild(i);
                // Only crystals that are still inactive get activated, so crystals already visible
                // receive no new splash or sound.
                if (DAO.PlacedCrystals.Contains(i) && !crystal.gameObject.activeSelf)
                {
                    ActivateCrystal(crystal);
                }
            }
        }

        private void ActivateCrystal(Transform crystal)
        {
            crystal.gameObject.SetActive(true);
            // The ripple takes a screen point, so the crystal's world position is projected
            // through the main camera.
            _Ripples.SplashAtScreenPoint(Camera.main.WorldToScreenPoint(crystal.position));
            VfxFactory.CreateVfx(VfxFactory.vfx_id_type.VFX_ID_HIT_LIGHT_C_AIR, crystal.position, null);
            _SplashSfx.Play();
        }
    }
}

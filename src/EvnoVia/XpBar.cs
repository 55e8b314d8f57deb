using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// Shows the player's level and the XP gained towards the next one.
    /// </summary>
    public class XpBar : Singleton<XpBar>
    {
        [SerializeField]
        public GameObject _Bar;

        [SerializeField]
        public Text _LevelText;

        [SerializeField]
        public Image _FillImage;

        private static PlayerSessionDAO.PlayerDAO DAO
        {
            get { return ApplicationManager.Instance.PlayerSessionDAO.Player; }
        }

        /// <summary>
        /// No nesting here; GameHud pairs the calls.
        /// </summary>
        public void Show()
        {
            _Bar.SetActive(true);
        }

        public void Hide()
        {
            _Bar.SetActive(false);
        }

        /// <summary>
        /// Each level reached spends its XpForNextLevel and the rest carries over. The last
        /// level has no next one, so XP only adds up there.
        /// </summary>
        public void AddXP(int xp)
        {
            var levels = ApplicationManager.Instance.GameConfigDAO.Xp.Levels;

            DAO.Xp += xp;
            while (DAO.Level + 1 < levels.Count && DAO.Xp >= levels[DAO.Level].XpForNextLevel)
            {
                DAO.Xp -= levels[DAO.Level].XpForNextLevel;
                ++DAO.Level;
            }

            UpdateUI();
        }

        private void Start()
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            GameConfigDAO.XpLevel level = ApplicationManager.Instance.GameConfigDAO.Xp.Levels[DAO.Level];
            _LevelText.text = level.LevelName;
            _FillImage.fillAmount = (float)DAO.Xp / level.XpForNextLevel;
        }
    }
}

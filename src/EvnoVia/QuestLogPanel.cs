using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    /// <summary>
    /// Lists the active quests; the chosen one can be completed or aborted.
    /// </summary>
    public class QuestLogPanel : ClosablePanel
    {
        /// <summary>
        /// A button with a Text child for the quest's text and notes.
        /// </summary>
        [SerializeField]
        public Button _QuestItemPrefab;

        [SerializeField]
        public RectTransform _QuestList;

        [SerializeField]
        public Button _CompleteButton;

        [SerializeField]
        public Button _AbortButton;

        private PlayerSessionDAO.ActiveQuestDAO m_selectedQuest;

        public void Open()
        {
            gameObject.SetActive(true);
            UpdateQuestList();
            Show();
        }

        protected new void Awake()
        {
            base.Awake();
            _CompleteButton.onClick.AddListener(() => CompleteSelectedQuest(false));
            _AbortButton.onClick.AddListener(() => CompleteSelectedQuest(true));
        }

        /// <summary>
        /// Old items go at the end of the frame, as Destroy is deferred.
        /// </summary>
        private void UpdateQuestList()
        {
            for (int i = 0; i < _QuestList.childCount; ++i)
                Destroy(_QuestList.GetChild(i).gameObject);

            foreach (PlayerSessionDAO.ActiveQuestDAO quest in QuestManager.DAO.ActiveQuests)
            {
                Button item = Instantiate(_QuestItemPrefab, _QuestList);
                item.GetComponentInChildren<Text>().text = QuestManager.QuestList[quest.QuestIndex] + (string.IsNullOrEmpty(quest.PlayerNotes) ? "" : "\n" + quest.PlayerNotes);
                item.onClick.AddListener(() => SelectQuest(quest));
            }

            SelectQuest(null);
        }

        /// <summary>
        /// Complete and Abort show only while a quest is chosen.
        /// </summary>
        private void SelectQuest(PlayerSessionDAO.ActiveQuestDAO quest)
        {
            m_selectedQuest = quest;
            _CompleteButton.gameObject.SetActive(quest != null);
            _AbortButton.gameObject.SetActive(quest != null);
        }

        private void CompleteSelectedQuest(bool aborted)
        {
            Singleton<StoryManager>.Instance.Quests.CompleteQuest(m_selectedQuest, aborted);
            UpdateQuestList();
            Messenger.Invoke("OnUiButtonClicked");
        }
    }
}

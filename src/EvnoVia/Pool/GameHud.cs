/*
 * Pool HUD with a back button, exercise buttons and at most one active exercise object. It hides
 * itself when a conversation starts and shows again when one ends, through StoryManager events
 * subscribed in Awake. The exercise buttons are child objects: each child except the last is
 * visible only when the rock with that index has been collected, and the last is the SOS button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia.Pool
{
    public class GameHud : MonoBehaviour
    {
        [SerializeField]
        public RippleSharp _Ripples;

        [SerializeField]
        public Button _BackButton;

        [SerializeField]
        public Transform _ExerciseButtons;

        [SerializeField]
        public List<GameObject> _Exercises = new List<GameObject>();

        private GameObject _ActiveExercise;

        /// <summary>
        /// Back first closes an open exercise and brings the buttons back; only when no exercise is
        /// open does it load the island scene.
        /// </summary>
        public void Back()
        {
            Messenger.Invoke("OnUiButtonClicked");

            if (_ActiveExercise)
            {
                _ActiveExercise.SetActive(false);
                _ActiveExercise = null;
                ShowExerciseButtons();
            }
            else
            {
                LoadingScreen.Instance.Show("island", "Leaving pool...");
            }
        }

        public void Show()
        {
            _BackButton.gameObject.SetActive(true);
            ShowExerciseButtons();
            XpBar.Instance.Show();
        }

        public void Hide()
        {
            _BackButton.gameObject.SetActive(false);
            HideExerciseButtons();
            XpBar.Instance.Hide();
        }

        public void StartExercise(int exercise)
        {
            // Requests to start an exercise are ignored while one is active; the index selects
            // from _Exercises.
            if (_ActiveExercise == null)
            {
                _ActiveExercise = _Exercises[exercise];
                _ActiveExercise.SetActive(true);
                HideExerciseButtons();
            }
        }

        private void OnGUI()
        {
            // Escape acts like the back button.
            if (EscapeKeyHandler.HandleEscapeKeyDown())
            {
                Back();
                EscapeKeyHandler.HandleEscapeKeyDownConsumed();
            }
        }

        private void Awake()
        {
            // The start handler discards the event argument.
            StoryManager.Instance.OnConversationStart += _ => Hide();
            StoryManager.Instance.OnConversationEnd += Show;

            ShowExerciseButtons();
        }

        private void ShowExerciseButtons()
        {
            // The loop stops one short of the end to leave out the SOS button: with six children,
            // buttons 0 to 4 follow collected rocks 0 to 4 and button 5 follows
            // SosCrystalUnlocked.
            for (int i = 0; i < _ExerciseButtons.childCount - 1; ++i)
            {
                _ExerciseButtons.GetChild(i).gameObject.SetActive(Game.DAO.CollectedRocks.Contains(i));
            }

            _ExerciseButtons.GetChild(_ExerciseButtons.childCount - 1).gameObject.SetActive(Game.Instance.SosCrystalUnlocked);
        }

        private void HideExerciseButtons()
        {
            for (int i = 0; i < _ExerciseButtons.childCount; ++i)
            {
                _ExerciseButtons.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Covers the emotional check-in panel on the island scene. Open loads the island for a returning
 * player with a story played and quest 0 active, runs until the check-in conversation starts,
 * continues to the welcome and presses its button, then returns the panel. One test chooses words
 * and an okayness and finishes, checking the saved history, analytics, closing conversation and
 * XP. The other cancels or escapes and checks that nothing is saved, yet the day counts as checked
 * in.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace EvnoVia.Tests
{
    public class CheckInTests : GameTest
    {
        /// <summary>The island for a player due the tutorial check-in; its conversation is run to the panel's welcome.</summary>
        static EmotionalCheckIn Open()
        {
            Scenes.Register();
            SceneManager.LoadScene("island");
            EngineHost.Step();
            Returning();
            // A played story and an active first quest make the player due the tutorial check-in
            // within half a second.
            StoryManager.DAO.Variables["$HasPlayedAnyStory"] = "1";
            QuestManager.DAO.ActiveQuests.Add(new PlayerSessionDAO.ActiveQuestDAO(0));
            EngineHost.Run(0.5f);
            Assert.Equal("Emotional Check-in", StoryManager.Instance.LastConversationStarted);
            StoryManager.Instance.Continue();
            var checkIn = EmotionalCheckIn.Instance;
            Assert.Equal(EmotionalCheckInPhase.Welcome, checkIn.Phase);
            checkIn._WelcomePanel.GetComponentInChildren<Button>().onClick.Invoke();
            return checkIn;
        }

        /// <summary>
        /// Word toggles are rebuilt for each category, so the same index names a different word in
        /// each one.
        /// </summary>
        static Toggle Word(EmotionalCheckIn checkIn, int i) => checkIn._WordToggles.GetChild(i).GetComponent<Toggle>();

        /// <summary>Words picked by category, an okayness, then finish: the result is saved and logged, and its XP flies to the bar.</summary>
        [Fact]
        public void CheckInSavesWordsAndOkaynessAndAwardsXp()
        {
            var checkIn = Open();
            Assert.False(checkIn._ContinueButton.interactable);
            checkIn._Categories[1].Toggle.isOn = true;
            var sad = ApplicationManager.Instance.EmotionsDAO.EmotionWords["Sad"];
            // Category 1 lists the Sad words in order, with its background faded in and category
            // 0's faded out.
            Assert.Equal(sad, Enumerable.Range(0, sad.Length).Select(i => Word(checkIn, i).GetComponentInChildren<Text>().text));
            Assert.Equal(1, checkIn._Categories[1].Background.crossFadeAlpha);
            Assert.Equal(0, checkIn._Categories[0].Background.crossFadeAlpha);
            Word(checkIn, 1).isOn = true;
            Assert.True(checkIn._ContinueButton.interactable);
            // Switching category shows its words unticked; ticking and unticking one there adds
            // nothing, and switching back restores the tick at index 1, whose word, Hurt, is the
            // only one saved.
            checkIn._Categories[0].Toggle.isOn = true;
            Assert.False(Word(checkIn, 1).isOn);
            Word(checkIn, 0).isOn = true;
            Word(checkIn, 0).isOn = false;
            checkIn._Categories[1].Toggle.isOn = true;
            Assert.True(Word(checkIn, 1).isOn);
            checkIn._ContinueButton.onClick.Invoke();
            // The okayness starts at toggle 2, and choosing toggle 4 is saved as 1.
            Assert.True(checkIn._OkaynessToggles.GetChild(2).GetComponent<Toggle>().isOn);
            checkIn._OkaynessToggles.GetChild(4).GetComponent<Toggle>().isOn = true;
            checkIn._ContinueButton.onClick.Invoke();
            Assert.True(checkIn._FinishButton.gameObject.activeSelf);
            checkIn._FinishButton.onClick.Invoke();
            Assert.Equal(EmotionalCheckInPhase.NotStarted, checkIn.Phase);
            var result = EmotionalCheckIn.DAO.CheckInHistory.Single();
            Assert.Equal(new[] { "Hurt" }, result.Words);
            Assert.Equal(1f, result.Okayness);
            Assert.Equal("Hurt", EngineHost.AnalyticsEvents.Last(e => e.name == "Emotional check-in").data["Words"]);
            Assert.Equal("Emotional Check-in Complete", StoryManager.Instance.LastConversationStarted);
            // Four seconds let the 25 XP reach the bar and the panels close.
            EngineHost.Run(4);
            Assert.Equal(25, ApplicationManager.Instance.PlayerSessionDAO.Player.Xp);
            Assert.False(checkIn._MainPanel.gameObject.activeSelf);
            Assert.Equal(0, checkIn._WelcomePanel.alpha);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Cancel, or escape, saves nothing and awards no XP, yet a started check-in counts as today's even over a year change.</summary>
        [Fact]
        public void CancelledCheckInSavesNothingButCountsToday()
        {
            var checkIn = Open();
            checkIn.Show();
            Assert.Equal(EmotionalCheckInPhase.ChooseWords, checkIn.Phase);
            checkIn._CancelButton.onClick.Invoke();
            Assert.Equal("Emotional Check-in Stopped", StoryManager.Instance.LastConversationStarted);
            StoryManager.Instance.Continue();
            // A last check-in on the final day of the previous year must read as a new day; merely
            // showing the panel then marks today as checked in.
            EmotionalCheckIn.DAO.LastCheckIn = new DateTime(DateTime.Now.Year - 1, 12, 31);
            Assert.True(checkIn.IsNewDay);
            checkIn.Show();
            Assert.False(checkIn.IsNewDay);
            // Escape closes the panel as cancel does, without asking the application to quit, and
            // leaves the history and XP untouched.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Run(1);
            Assert.Equal(EmotionalCheckInPhase.NotStarted, checkIn.Phase);
            Assert.False(checkIn._MainPanel.gameObject.activeSelf);
            Assert.Empty(EmotionalCheckIn.DAO.CheckInHistory);
            Assert.Equal(0, ApplicationManager.Instance.PlayerSessionDAO.Player.Xp);
            Assert.False(EngineHost.QuitRequested);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}

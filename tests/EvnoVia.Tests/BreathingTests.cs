/*
 * Drives the pool's breathing exercise end to end through the engine host. StartExercise builds a
 * pool HUD and attaches the internal exercise component by reflection, and Breathe simulates
 * holding or lifting a finger for a set time. The tests read the exercise's Cycle and CycleLength
 * back by reflection and check the prompts, the headphones warning, clip playback, analytics
 * events and the saved pool state. One test runs a full session that earns the daily XP. The other
 * feeds holds and releases of chosen lengths to show how the rhythm settles and that no XP is
 * granted once today's award is recorded.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EvnoVia.Tests
{
    public class BreathingTests : GameTest
    {
        // SyncWithYourBreathing is internal: the scene sets its fields, the tests read them back.
        static readonly Type Exercise = typeof(XpBar).Assembly.GetType("EvnoVia.SyncWithYourBreathing");
        /// <summary>
        /// Pool save data: the tests set LastXpAward on it to block the daily XP and read
        /// LastXpAward and PlayedClips back after a session.
        /// </summary>
        static PlayerSessionDAO.PoolDAO DAO => ApplicationManager.Instance.PlayerSessionDAO.Pool;
        MonoBehaviour m_Exercise;
        CanvasGroup[] m_Prompts;
        int Cycle => (int)Exercise.GetProperty("Cycle").GetValue(m_Exercise);
        float Length => (float)Exercise.GetProperty("CycleLength").GetValue(m_Exercise);
        AudioSource Audio => m_Exercise.GetComponent<AudioSource>();

        /// <summary>The pool's camera and HUD with its XP bar and rewards, and an exercise (hold and release prompts, headphones and complete prompts, a 3 s clip) started as the HUD does.</summary>
        void StartExercise()
        {
            Scenes.Register();
            Scenes.Root<ApplicationManager>("ApplicationManager").enabled = false; // started on the island
            Scenes.Root<Camera>("Main Camera").tag = "MainCamera";
            var canvas = Scenes.Root<RectTransform>("Canvas");
            canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
            var bar = Scenes.Ui<XpBar>(canvas, "XpBar");
            bar._Bar = Scenes.Ui<RectTransform>(bar, "Bar").gameObject;
            bar._LevelText = Scenes.Ui<Text>(bar, "Level");
            bar._FillImage = Scenes.Ui<Image>(bar, "Fill");
            var rewards = Scenes.Ui<XpRewardFactory>(canvas, "XpRewardFactory");
            rewards._canvasRectTransform = canvas;
            rewards._xpRewardPrefab = Resources.Load<XpReward>("prefabs/XpReward");
            rewards._targetRectTransform = bar._Bar.GetComponent<RectTransform>();
            rewards._particleSystem = Scenes.Ui<ParticleSystem>(rewards, "Particles", false);
            // The exercise object is activated only at the end of this method, after its prompt
            // fields and clip are set.
            var exercise = Scenes.Ui<RectTransform>(canvas, "Exercise", false);
            m_Exercise = (MonoBehaviour)exercise.gameObject.AddComponent(Exercise);
            m_Prompts = Enumerable.Range(0, 4).Select(i => Scenes.Ui<CanvasGroup>(exercise, "Prompt" + i)).ToArray();
            // The first two prompts form the hold and release list, index 2 is the headphones
            // prompt and index 3 the completion prompt, which is the order the alpha checks in the
            // tests rely on.
            Exercise.GetField("_Prompts").SetValue(m_Exercise, m_Prompts.Take(2).ToList());
            Exercise.GetField("_HeadphonesPrompt").SetValue(m_Exercise, m_Prompts[2]);
            Exercise.GetField("_CompletePrompt").SetValue(m_Exercise, m_Prompts[3]);
            // 3 * 44100 samples, one channel, at 44100 Hz give a 3 s clip, so a 3 s hold after
            // playback starts reaches its end.
            Audio.clip = AudioClip.Create("Calm", 3 * 44100, 1, 44100, false);
            Scenes.Activate();
            EngineHost.Step();
            exercise.gameObject.SetActive(true);
        }

        /// <summary>Presses the panel and keeps the finger down, or lifts it, for that long.</summary>
        void Breathe(bool hold, float seconds)
        {
            // Only a hold sends Press; a release only clears the touches.
            if (hold)
                m_Exercise.SendMessage("Press");
            // A stationary touch keeps the finger down for the whole run, while an empty array
            // means no finger, which counts as a release.
            EngineHost.SetTouches(hold ? new[] { new Touch { phase = TouchPhase.Stationary } } : new Touch[0]);
            EngineHost.Run(seconds);
        }

        [Fact]
        public void TrainingThenHeadphonesThenAudioEarnsTheDailyXp()
        {
            StartExercise();
            Assert.False(XpBar.Instance._Bar.activeSelf);
            // 2.1 s of holding completes the first cycle and 2.5 s of release the second; after
            // that the headphones prompt at index 2 is the only visible one.
            Breathe(true, 2.1f);
            Assert.Equal(1, Cycle);
            Breathe(false, 2.5f);
            Assert.Equal(2, Cycle);
            Assert.True(m_Exercise.GetComponent<Animator>().GetBool("Headphones Warning"));
            Assert.Equal(new float[] { 0, 0, 1, 0 }, m_Prompts.Select(p => p.alpha));

            // A one-frame tap and a release dismiss the warning without starting the clip; the
            // next press starts it and logs the clip's name.
            Breathe(true, 1 / 30f);
            Breathe(false, 0.5f);
            Assert.False(m_Exercise.GetComponent<Animator>().GetBool("Headphones Warning") || Audio.isPlaying);
            Breathe(true, 0.1f);
            Assert.True(Audio.isPlaying);
            Assert.Contains(EngineHost.AnalyticsEvents, e => e.name == "Pool Exercise Started" && (string)e.data["Clip"] == "Calm");

            // Holding for the clip's full 3 s completes the exercise: the XP bar shows, today's
            // award date and the clip are saved, and completion is logged.
            Breathe(true, 3);
            Assert.True(XpBar.Instance._Bar.activeSelf);
            Assert.Equal(DateTime.Now.Date, DAO.LastXpAward.Date);
            Assert.Equal(new[] { "Calm" }, DAO.PlayedClips);
            Assert.Contains(EngineHost.AnalyticsEvents, e => e.name == "Pool Exercise Completed");
            // Three more seconds let the reward reach the bar, where it is credited as 50 XP, and
            // the completion prompt is fully shown by then.
            EngineHost.Run(3);
            Assert.Equal(50, ApplicationManager.Instance.PlayerSessionDAO.Player.Xp);
            Assert.Equal(1, m_Prompts[3].alpha);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>Training drains off-phase time; later phases adapt the length unless shorter than the minimum or over the maximum; XP once a day.</summary>
        [Fact]
        public void RhythmAdaptsAfterTrainingWithinItsBounds()
        {
            StartExercise();
            // An award already dated today blocks the XP, which the final check confirms stays at
            // 0.
            DAO.LastXpAward = DateTime.Now;
            // These first holds and releases are still training, so Cycle stays 0 after 3.5 s of
            // input.
            Breathe(true, 1.5f);
            Breathe(false, 1);
            Breathe(true, 1);
            Assert.Equal(0, Cycle);
            Breathe(true, 0.6f);
            Breathe(false, 2.1f);
            Breathe(true, 1 / 30f);
            Breathe(false, 0.5f);

            // A 4 s hold then a 0.3 s release reach cycle 3, yet Length still rounds to 3 at one
            // decimal place.
            Breathe(true, 4);
            Breathe(false, 0.3f);
            Assert.Equal(3, Cycle);
            Assert.Equal(3, Length, 1);
            // A 0.3 s hold does not advance Cycle, and an 11 s release followed by a press moves
            // it to 4 while Length stays near 3, so neither phase changes the rhythm.
            Breathe(true, 0.3f);
            Assert.Equal(3, Cycle);
            Breathe(false, 11);
            Breathe(true, 0.1f);
            Assert.Equal(4, Cycle);
            Assert.Equal(3, Length, 1);

            Assert.Equal(0, ApplicationManager.Instance.PlayerSessionDAO.Player.Xp);
            Assert.Equal(new[] { "Calm" }, DAO.PlayedClips);
        }
    }
}

/*
 * Runs a breathing exercise in which the player alternately holds and releases a touch, and the
 * progress of each half-cycle is driven through Animator parameters. The first cycles are training
 * and advance on their own after a fixed length. After training, a cycle ends when the player
 * switches, and the cycle length drifts toward the player's own timing. When the audio start cycle
 * is reached, a headphones warning appears; releasing dismisses it, and the next press starts the
 * audio clip. When the clip stops playing, the exercise completes: the first completion on a new
 * calendar day grants XP, and every completion records the clip and sends an analytics event. Each
 * frame, the prompts cross-fade toward the one that matches the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;


namespace EvnoVia
{
    [RequireComponent(typeof(Animator)), RequireComponent(typeof(AudioSource))]
    internal class SyncWithYourBreathing : MonoBehaviour
    {
        public static PlayerSessionDAO.PoolDAO DAO { get { return ApplicationManager.Instance.PlayerSessionDAO.Pool; } }

        public static int PlayedClipCount { get { return DAO.PlayedClips.Count; } }

        [SerializeField]
        public float _InitialCycleLength = 2;

        [SerializeField]
        public float _MinimumCycleLength = .5f;

        [SerializeField]
        public float _MaximumCycleLength = 10;

        [SerializeField, Range(0, 1)]
        public float AdaptionRate = .5f;

        [SerializeField]
        public List<CanvasGroup> _Prompts = new List<CanvasGroup>();

        [SerializeField]
        public CanvasGroup _HeadphonesPrompt;

        [SerializeField]
        public float _PromptFadeTime = .3f;

        [SerializeField]
        public CanvasGroup _CompletePrompt;

        [SerializeField]
        public int _TrainingCycleCount = 2;

        [SerializeField]
        public int _AudioStartCycle = 2;

        List<CanvasGroup> _DistinctPrompts;
        Animator _Animator;
        AudioSource _Audio;

        bool _Held;
        float _CycleTime;
        float _StartAnimationTime;

        /// <summary>
        /// Dismissing the warning moves NotStarted to StartingOnNextPress, the next Press moves it
        /// to Started, and the clip no longer playing moves it to Ended.
        /// </summary>
        enum AudioState
        {
            NotStarted,
            StartingOnNextPress,
            Started,
            Ended,
        }
        AudioState _AudioState;

        public int Cycle
        {
            get;
            private set;
        }

        public float CycleLength
        {
            get;
            private set;
        }

        /// <summary>
        /// Even cycles (0, 2, 4…) are hold cycles and odd ones are release cycles.
        /// </summary>
        public bool IsHoldCycle => (Cycle & 1) == 0;
        /// <summary>
        /// With the default of 2, cycles 0 and 1 are training.
        /// </summary>
        public bool Training => Cycle < _TrainingCycleCount;

        public void Press()
        {
            _Held = true;
            // Only the first press after the headphones warning is dismissed starts the clip;
            // later presses see Started and skip this block.
            if (_AudioState == AudioState.StartingOnNextPress)
            {
                _Audio.Play();
                _AudioState = AudioState.Started;
                var eventData = new Dictionary<string,object>() { { "Clip", _Audio.clip.name } };
                Analytics.CustomEvent("Pool Exercise Started", eventData);
            }
        }

        public void Release()
        {
            // While the headphones warning is up, a release only dismisses it and arms the audio.
            // _Held stays set here, so if the touch is still up on the next frame, UpdateInput
            // calls Release again and clears it.
            if (HeadphonesWarningActive)
            {
                HeadphonesWarningActive = false;
                _AudioState = AudioState.StartingOnNextPress;
            }
            else
            {
                _Held = false;
            }
        }

        private void Awake()
        {
            // Distinct makes a canvas group that is listed twice fade only once per frame; the
            // headphones and complete prompts are appended so they fade as well.
            _DistinctPrompts = _Prompts.Distinct().ToList();
            if (_HeadphonesPrompt)
                _DistinctPrompts.Add(_HeadphonesPrompt);
            if (_CompletePrompt)
                _DistinctPrompts.Add(_CompletePrompt);
            _Animator = GetComponent<Animator>();
            _Audio = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Resets all run state, so each enable starts a fresh exercise at cycle 0 with the initial
        /// cycle length.
        /// </summary>
        private void OnEnable()
        {
            _Held = false;
            Cycle = 0;
            CycleLength = _InitialCycleLength;
            _CycleTime = 0;
            _StartAnimationTime = 0;
            _AudioState = AudioState.NotStarted;
            // Clears triggers left from a previous run so that a stale trigger is not consumed
            // after re-enabling.
            _Animator.ResetTrigger("Fully Held");
            _Animator.ResetTrigger("Fully Released");

            // Hide the xp bar, it's not needed here.
            XpBar.Instance.Hide();
        }

        private void Update()
        {
            UpdateInput();
            UpdatePromptCrossFade();
            // Started together with not playing means the clip has stopped; moving to Ended makes
            // the completion logic run once.
            if (_AudioState == AudioState.Started && !_Audio.isPlaying)
            {
                _AudioState = AudioState.Ended;
                HandleExerciseComplete();
            }
        }

        float AnimationTime
        {
            get
            {
                // The value lives only in the Animator's "Time" float, so reads return whatever
                // was last written there.
                return _Animator.GetFloat("Time");
            }
            set
            {
                _Animator.SetFloat("Time", value);
            }
        }

        bool HeadphonesWarningActive
        {
            get
            {
                return _Animator.GetBool("Headphones Warning");
            }
            set
            {
                _Animator.SetBool("Headphones Warning", value);
            }
        }

        CanvasGroup ActivePrompt
        {
            get
            {
                if (HeadphonesWarningActive)
                    return _HeadphonesPrompt;
                // The prompt order follows the cycle index. Once past the end of the list, the
                // complete prompt shows only after the audio has ended; otherwise every prompt
                // fades out.
                if (Cycle >= 0 && Cycle < _Prompts.Count)
                    return _Prompts[Cycle];
                if (_AudioState == AudioState.Ended)
                    return _CompletePrompt;
                return null;
            }
        }

        private void UpdateInput()
        {
            var status = TouchInput.GetStatus();
            if (status.State == TouchState.Ended || status.State == TouchState.None)
            {
                if (_Held)
                    Release();
            }

            // _Held matching IsHoldCycle means the player is doing what this half-cycle asks, so
            // time accumulates; during training the cycle advances by itself once it reaches
            // CycleLength.
            if (_Held == IsHoldCycle)
            {
                _CycleTime += Time.deltaTime;
                if (Training && _CycleTime >= CycleLength)
                    NextCycle();
            }
            else if (Training || _CycleTime < _MinimumCycleLength)
                _CycleTime = Mathf.Max(_CycleTime - Time.deltaTime, 0);
            else
            {
                // After training, a switch that comes at or after _MinimumCycleLength ends the
                // cycle, while shorter switches, and any switch during training, only wind
                // _CycleTime back toward 0. Cycles at or over _MaximumCycleLength advance without
                // changing CycleLength.
                if (_CycleTime < _MaximumCycleLength)
                    AdaptCycleLength();
                NextCycle();
            }

            // Mathf.Lerp clamps its fraction, so the animation reaches its end value (1 when
            // holding, 0 when releasing) at CycleLength and stays there; for example, starting
            // from 0 with _CycleTime 1 and CycleLength 2, it shows 0.5.
            AnimationTime = Mathf.Lerp(_StartAnimationTime, IsHoldCycle ? 1 : 0, _CycleTime / CycleLength);
        }

        private void NextCycle()
        {
            if (IsHoldCycle)
                _Animator.SetTrigger("Fully Held");
            else
                _Animator.SetTrigger("Fully Released");
            Cycle += 1;
            _CycleTime = 0;
            // The next half-cycle animates from wherever this one stopped instead of snapping to
            // an end value.
            _StartAnimationTime = AnimationTime;
            // With the default values, this raises the headphones warning just as training ends.
            if (Cycle == _AudioStartCycle)
                HeadphonesWarningActive = true;
        }

        private void AdaptCycleLength()
        {
            // Moves the length part of the way toward the measured time: a length of 2, a measured
            // time of 4 and a rate of 0.5 give 3; a rate of 1 adopts the measurement outright, and
            // a rate of 0 never adapts.
            CycleLength = Mathf.Lerp(CycleLength, _CycleTime, AdaptionRate);
        }

        private void UpdatePromptCrossFade()
        {
            foreach (var prompt in _DistinctPrompts)
                UpdatePromptCrossFade(prompt, prompt == ActivePrompt ? 1 : 0);
        }

        private void UpdatePromptCrossFade(CanvasGroup prompt, float target)
        {
            // Alpha moves linearly at 1/_PromptFadeTime per second and is clamped at the target;
            // with a 0.3 s fade time and a 0.1 s frame, an alpha of 0 becomes about 0.33.
            if (prompt.alpha < target)
                prompt.alpha = Mathf.Min(prompt.alpha + Time.deltaTime / _PromptFadeTime, target);
            else if (prompt.alpha > target)
                prompt.alpha = Mathf.Max(prompt.alpha - Time.deltaTime / _PromptFadeTime, target);
        }

        private void HandleExerciseComplete()
        {
            // Show the xp bar, it's needed for the reward flying up.
            XpBar.Instance.Show();

            // The first time you finish the exercise in a day, you get xp.
            if (DateTime.Now.DayOfYear > DAO.LastXpAward.DayOfYear || DateTime.Now.Year != DAO.LastXpAward.Year)
            {
                // This point is reached only on a later day of the year or in a different year
                // than the last award; storing the current time blocks further awards for the rest
                // of today.
                DAO.LastXpAward = DateTime.Now;

                // Place the reward at the center of this panel on screen.
                // -------------------------------------------------------
                var rectTransformPanelEffect = GetComponent<RectTransform>();

                // Obtain corner positions of the panelEffect.
                var cornerArray = new Vector3[4];
                // World corners come back as bottom-left, top-left, top-right and bottom-right, so
                // the point halfway between corners 0 and 2 is the rect's center.
                rectTransformPanelEffect.GetWorldCorners(cornerArray);

                // Obtain the center point of the panelEffect.
                var lerpedMidPoint = (Vector3.Lerp(cornerArray[0], cornerArray[2], 0.5f));

                var position = new Vector2(lerpedMidPoint.x, lerpedMidPoint.y);
                // -------------------------------------------------------

                Singleton<XpRewardFactory>.Instance.Create(
                    ApplicationManager.Instance.GameConfigDAO.Xp.Rewards.poolExercise,
                    position);
            }
            // Recorded on every completion, whether or not XP was awarded.
            DAO.PlayedClips.Add(_Audio.clip.name);
            var eventData = new Dictionary<string,object>() { { "Clip", _Audio.clip.name } };
            Analytics.CustomEvent("Pool Exercise Completed", eventData);
        }
    }
}

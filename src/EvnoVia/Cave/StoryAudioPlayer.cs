/*
 * Plays one story chapter on an audio source shared with the other StoryAudioPlayers under that
 * source's object. Init binds the story, clip and source and sets the play, new and warning icons.
 * Play pauses any sibling whose pause button is showing, ducks the _DuckList sources and seeks to
 * the progress bar position. It also sends an analytics event. Update keeps the bar in step with
 * the clip and records the chapter as completed once the bar passes 0.99. When this clip is no
 * longer playing, Update resets the buttons and volumes. An active pause button is what marks this
 * player as the one playing.
 */
using EvnoVia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace EvnoVia.Cave
{
    public class StoryAudioPlayer : MonoBehaviour
    {
        [SerializeField]
        public GameObject _PlayButton;

        [SerializeField]
        public GameObject _PauseButton;

        [SerializeField]
        public GameObject _New;

        [SerializeField]
        public GameObject _WarningIcon;

        [SerializeField]
        public Slider _ProgressBar;

        [SerializeField]
        public StoryChapter _Chapter;

        [SerializeField]
        [Range(0.0f, 1.0f)]
        public float _DuckingMultiplier = 0.1f;

        [SerializeField]
        public List<AudioSource> _DuckList;

        /// <summary>
        /// Holds each _DuckList source's volume from before ducking, in the same order, so the
        /// volumes can be restored by index.
        /// </summary>
        private List<float> _DuckedVolumes = new List<float>();

        private string _Story;
        private AudioSource _AudioSource;
        private AudioClip _Clip;
        /// <summary>
        /// Set while Update writes the bar, so the bar's change event does not seek the audio.
        /// </summary>
        private bool _SuppressProgressBarEvent;

        public void Init(StoryResources story, AudioSource audioSource)
        {
            _Story = story.Story;
            _AudioSource = audioSource;
            _Clip = story.GetChapterAudio(_Chapter);

            _PlayButton.SetActive(true);
            _PauseButton.SetActive(false);
            _New.SetActive(!story.IsChapterPlayed(_Chapter));

            _ProgressBar.value = 0.0f;

            var WarningMap = Singleton<ApplicationManager>.Instance.StoryDAO.Stories[_Story].chapterWarnings;
            // A chapter missing from the warning map shows no warning icon.
            _WarningIcon.SetActive(WarningMap.ContainsKey(_Chapter) && WarningMap[_Chapter]);
        }

        public void Play()
        {
            StoryManager.DAO.Variables["$HasPlayedAnyStory"] = "1";

            // A chapter still playing on the shared source gives its ducked volumes back first, so
            // ducking does not compound.
            foreach (var Player in _AudioSource.GetComponentsInChildren<StoryAudioPlayer>())
            {
                if (Player._PauseButton.activeSelf)
                    Player.Pause();
            }

            _PlayButton.SetActive(false);
            _PauseButton.SetActive(true);

            DuckAudio();
            _AudioSource.clip = _Clip;
            // A bar at 0.99 or above counts as finished, so playback restarts from zero. Otherwise
            // 0.5 on a 120 s clip starts at 60 s.
            if (_ProgressBar.value < 0.99f)
            {
                _AudioSource.time = _ProgressBar.value * _Clip.length;
            }
            else
            {
                _AudioSource.time = 0.0f;
            }
            _AudioSource.Play();

            var Parameters = new Dictionary<string, object>
            {
                { "Story", _Story },
                { "Chapter", _Chapter }
            };
            Analytics.CustomEvent("Cave Chapter Played", Parameters);
        }

        public void Pause()
        {
            _PlayButton.SetActive(true);
            _PauseButton.SetActive(false);

            RestoreDuckedAudio();
            _AudioSource.Stop();
        }

        public void TogglePlayback()
        {
            if (_PlayButton.activeSelf)
                Play();
            else
                Pause();
        }

        private void Awake()
        {
            _ProgressBar.onValueChanged.AddListener(ProgressBarValueChanged);
        }

        private void Update()
        {
            // A sibling may have put its own clip on the shared source, so this player follows the
            // source only while the source holds this player's clip.
            if (_AudioSource.clip == _Clip && _AudioSource.isPlaying)
            {
                _SuppressProgressBarEvent = true;
                _ProgressBar.value = _AudioSource.time / _Clip.length;
                _SuppressProgressBarEvent = false;

                // _New also serves as the not-yet-completed flag, so each Init records and reports
                // the chapter at most once.
                if (_ProgressBar.value > 0.99f && _New.activeSelf)
                {
                    _New.SetActive(false);
                    Singleton<ApplicationManager>.Instance.PlayerSessionDAO.Story.PlayedStoryChapters.Add(
                        new PlayerSessionDAO.PlayedStoryAudioFileDAO(_Story, _Chapter));

                    var Parameters = new Dictionary<string, object>
                    {
                        { "Story", _Story },
                        { "Chapter", _Chapter }
                    };
                    Analytics.CustomEvent("Cave Chapter Completed", Parameters);
                }
            }
            else
            {
                // The pause button still shows when the clip ended here, so the volumes go back.
                if (_PauseButton.activeSelf)
                    RestoreDuckedAudio();
                _PlayButton.SetActive(true);
                _PauseButton.SetActive(false);
            }
        }

        private void DuckAudio()
        {
            _DuckedVolumes.Clear();
            foreach (var Source in _DuckList)
            {
                _DuckedVolumes.Add(Source.volume);
                // With the default multiplier, a volume of 0.8 becomes 0.08.
                Source.volume *= _DuckingMultiplier;
            }
        }

        private void RestoreDuckedAudio()
        {
            for (var I = 0; I < _DuckList.Count; I++)
            {
                // Volumes are matched by index, so _DuckList must stay unchanged between DuckAudio
                // and this call.
                _DuckList[I].volume = _DuckedVolumes[I];
            }
            _DuckedVolumes.Clear();
        }

        private void ProgressBarValueChanged(float value)
        {
            if (!_SuppressProgressBarEvent && _AudioSource.clip == _Clip && _AudioSource.isPlaying)
            {
                // Dragging the bar to 0.25 on an 80 s clip seeks to 20 s. When this clip is not
                // playing, the bar only stores the position for the next Play.
                _AudioSource.time = _ProgressBar.value * _Clip.length;
            }
        }
    }
}

/*
 * Scales its AudioSource volume when global Messenger messages arrive, and listens only while
 * enabled.
 */
using UnityEngine;

namespace EvnoVia {
	[RequireComponent(typeof(AudioSource))]
	public class IslandAudioItem : MonoBehaviour {

        /// <summary>
        /// Inspector volume captured in Awake; both messages work from it, e.g. 0.8 with a
        /// percentage of 0.5 gives 0.4, and restore sets 0.8 again.
        /// </summary>
        private float m_defaultVolume = 1;

        private void Awake() {
            m_defaultVolume = GetComponent<AudioSource>().volume;
        }

        private void OnEnable() {
            Messenger.AddListener("OnIslandAudioItemVolumeRestored", OnVolumeRestoredCb);
            Messenger<float>.AddListener("OnIslandAudioItemVolumeChanged", OnVolumeChangedCb);
        }

        private void OnDisable() {
            Messenger.RemoveListener("OnIslandAudioItemVolumeRestored", OnVolumeRestoredCb);
            Messenger<float>.RemoveListener("OnIslandAudioItemVolumeChanged", OnVolumeChangedCb);
        }

        private void OnVolumeRestoredCb() {
            GetComponent<AudioSource>().volume = m_defaultVolume;
        }

        private void OnVolumeChangedCb(float defaultVolumePercentage) {
            GetComponent<AudioSource>().volume = m_defaultVolume * defaultVolumePercentage;
        }
    }
}

// Stand-in for the Unity engine, written from what src/ calls: audio clips and sources that play
// for the clip's length (nothing is heard).

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        float m_Time;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public float time { get => m_Time; set => m_Time = clip ? Mathf.Clamp(value, 0, clip.length) : 0; }

        public void Play() => isPlaying = clip;

        public void Stop()
        {
            isPlaying = false;
            m_Time = 0;
        }

        /// <summary>Audio runs in real time, at the pitch's rate.</summary>
        internal override void EngineFrame()
        {
            if (isPlaying && (m_Time += Time.unscaledDeltaTime * pitch) >= clip.length)
                Stop();
        }
    }
}

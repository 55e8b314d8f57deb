// Stand-in for the Unity engine, written from what src/ calls: legacy Animation playing one clip.

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>A view of the speed and time of the Animation's clip.</summary>
    public class AnimationState
    {
        readonly Animation m_Animation;

        internal AnimationState(Animation animation) { m_Animation = animation; }

        public float speed { get => m_Animation.m_Speed; set => m_Animation.m_Speed = value; }
        public float time { get => m_Animation.m_Time; set => m_Animation.m_Time = value; }
    }

    /// <summary>
    /// Play keeps the current time; the clip plays until its time passes the end in the direction
    /// of the speed (speed 0 holds it).
    /// </summary>
    public class Animation : Behaviour
    {
        internal float m_Speed = 1f;
        internal float m_Time;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public AnimationState this[string name] => clip != null && clip.name == name ? new AnimationState(this) : null;

        public bool Play() => isPlaying = clip != null;

        internal override void EngineFrame()
        {
            if (!isPlaying)
                return;
            m_Time += m_Speed * Time.deltaTime;
            if ((m_Speed > 0 && m_Time >= clip.length) || (m_Speed < 0 && m_Time <= 0))
            {
                m_Time = Mathf.Clamp(m_Time, 0, clip.length);
                isPlaying = false;
            }
        }
    }
}

// Stand-in for the Unity engine, written from what src/ calls: a navigation agent that walks a
// straight path to its destination.

namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        internal NavMeshPath(Vector3[] corners) { this.corners = corners; }

        public Vector3[] corners { get; }
    }

    public class NavMeshAgent : Behaviour
    {
        const float Speed = 3.5f;

        Vector3 m_NextPosition;
        Vector3 m_Destination;
        bool m_HasPath;

        public bool updatePosition { get; set; } = true;
        public bool isStopped { get; set; }
        public float radius { get; set; } = 0.5f;

        public Vector3 destination
        {
            get => m_HasPath ? m_Destination : m_NextPosition;
            set
            {
                m_Destination = value;
                m_HasPath = true;
            }
        }

        /// <summary>The agent's simulated position; it moves the transform too while updatePosition.</summary>
        public Vector3 nextPosition
        {
            get => m_NextPosition;
            set
            {
                m_NextPosition = value;
                if (updatePosition)
                    transform.position = value;
            }
        }

        public float remainingDistance => m_HasPath ? Vector3.Distance(m_NextPosition, m_Destination) : 0f;
        public NavMeshPath path => new NavMeshPath(m_HasPath ? new[] { m_NextPosition, m_Destination } : new Vector3[0]);

        /// <summary>Moves the agent and clears its path.</summary>
        public bool Warp(Vector3 newPosition)
        {
            m_HasPath = false;
            nextPosition = newPosition;
            return true;
        }

        void OnEnable() => m_NextPosition = transform.position;

        internal override void EngineFrame()
        {
            if (updatePosition)
                m_NextPosition = transform.position;
            if (m_HasPath && !isStopped)
                nextPosition = Vector3.MoveTowards(m_NextPosition, m_Destination, Speed * Time.deltaTime);
        }
    }
}

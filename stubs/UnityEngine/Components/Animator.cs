// Stand-in for the Unity engine, written from what src/ calls: Animator parameters and the
// StateMachineBehaviours that the host binds to named states.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float normalizedTime) { this.normalizedTime = normalizedTime; }

        /// <summary>Time in the state over one second.</summary>
        public float normalizedTime { get; }
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// On the next animator update, a trigger or a true bool enters the bound state of that name;
    /// a trigger's state is left on the exit trigger the host bound with it, else one second later,
    /// a bool's once the bool is false. Triggers are consumed by that update.
    /// </summary>
    public class Animator : Behaviour
    {
        class State
        {
            public int Hash;
            public bool ByTrigger;
            public float Elapsed;
            public StateMachineBehaviour[] Behaviours;
            public AnimatorStateInfo Info => new AnimatorStateInfo(Elapsed);
        }

        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        readonly Dictionary<int, List<StateMachineBehaviour>> m_Bound = new Dictionary<int, List<StateMachineBehaviour>>();
        readonly Dictionary<int, int> m_ExitTriggers = new Dictionary<int, int>();
        readonly List<State> m_Active = new List<State>();

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        /// <summary>
        /// Always zero here, so root motion never moves anything; Unity reports the root's movement
        /// over the last frame.
        /// </summary>
        public Vector3 deltaPosition => Vector3.zero;
        public Vector3 rootPosition => transform.position;

        /// <summary>
        /// This gives other numbers than Unity's hash, so an id only matches one made by this stub.
        /// </summary>
        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name)
                hash = hash * 31 + c;
            return hash;
        }

        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool value) && value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Bools[id] = value;

        public float GetFloat(string name) => m_Floats.TryGetValue(StringToHash(name), out float value) ? value : 0f;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => m_Floats[id] = value;

        /// <summary>Moves the parameter towards the value by deltaTime / dampTime of the gap.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            SetFloat(name, dampTime > 0 ? current + (value - current) * Mathf.Min(1f, deltaTime / dampTime) : value);
        }

        public void SetTrigger(string name) => m_Triggers.Add(StringToHash(name));
        public void ResetTrigger(string name) => m_Triggers.Remove(StringToHash(name));

        /// <summary>
        /// Never in a transition here; states switch at once.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;

        internal void BindState(string stateName, StateMachineBehaviour behaviour, string exitTrigger)
        {
            int id = StringToHash(stateName);
            if (!m_Bound.ContainsKey(id))
                m_Bound[id] = new List<StateMachineBehaviour>();
            m_Bound[id].Add(behaviour);
            if (exitTrigger != null)
                m_ExitTriggers[id] = StringToHash(exitTrigger);
        }

        void Enter(int id, bool byTrigger)
        {
            var state = new State { Hash = id, ByTrigger = byTrigger, Behaviours = m_Bound[id].ToArray() };
            m_Active.Add(state);
            foreach (var behaviour in state.Behaviours)
                behaviour.OnStateEnter(this, state.Info, 0);
        }

        void Exit(State state)
        {
            if (state == null || !m_Active.Remove(state))
                return;
            foreach (var behaviour in state.Behaviours)
                behaviour.OnStateExit(this, state.Info, 0);
        }

        /// <summary>Enters and leaves states, updates them, then sends OnAnimatorMove.</summary>
        internal override void EngineFrame()
        {
            var triggers = m_Triggers.ToArray();
            // Every trigger is cleared on each update here, whether or not a state is bound to it;
            // Unity keeps a trigger set until a transition uses it or it is reset.
            m_Triggers.Clear();
            foreach (var state in m_Active.Where(s => s.ByTrigger && m_ExitTriggers.TryGetValue(s.Hash, out int exit) && triggers.Contains(exit)).ToArray())
                Exit(state);
            foreach (int id in triggers)
                if (m_Bound.ContainsKey(id))
                {
                    Exit(m_Active.Find(s => s.Hash == id));
                    Enter(id, true);
                }
            foreach (int id in m_Bound.Keys.ToArray())
            {
                var byBool = m_Active.Find(s => s.Hash == id && !s.ByTrigger);
                if (GetBool(id) && byBool == null)
                    Enter(id, false);
                else if (!GetBool(id))
                    Exit(byBool);
            }
            foreach (var state in m_Active.ToArray())
            {
                if (!m_Active.Contains(state))
                    continue;
                state.Elapsed += Time.deltaTime * speed;
                foreach (var behaviour in state.Behaviours)
                    behaviour.OnStateUpdate(this, state.Info, 0);
                if (state.ByTrigger && state.Elapsed >= 1f && !m_ExitTriggers.ContainsKey(state.Hash))
                    Exit(state);
            }
            foreach (var script in GetComponents<MonoBehaviour>())
                if (script.isActiveAndEnabled)
                    Engine.Message(script, "OnAnimatorMove");
        }
    }
}

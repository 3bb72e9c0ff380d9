// Stand-in for the Unity engine, which is not rebuilt here: this file stands in for Animator. The
// animator controller asset is replaced by a small table, given by the scene, of the states that
// triggers lead to; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimatorTriggerState
    {
        public string Trigger;
        public string State;
        /// <summary>Seconds until the animator is back in its default state.</summary>
        public float Length = 1f;
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash;
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public AnimatorTriggerState[] TriggerStates = new AnimatorTriggerState[0];

        private readonly Dictionary<int, object> m_parameters = new Dictionary<int, object>();
        private readonly HashSet<int> m_triggers = new HashSet<int>();
        private AnimatorTriggerState m_state;
        private float m_stateTime;

        public static int StringToHash(string name) => name.GetHashCode();

        public void SetFloat(int id, float value) => m_parameters[id] = value;
        public void SetInteger(int id, int value) => m_parameters[id] = value;
        public void SetBool(int id, bool value) => m_parameters[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetTrigger(int id) => m_triggers.Add(id);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_triggers.Remove(id);

        /// <summary>The default state has hash 0.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return m_state == null ? new AnimatorStateInfo()
                : new AnimatorStateInfo { shortNameHash = StringToHash(m_state.State), normalizedTime = m_stateTime / m_state.Length };
        }

        private void Update()
        {
            m_stateTime += Time.deltaTime;
            if (m_state != null && m_stateTime >= m_state.Length)
            {
                m_state = null;
            }
            foreach (AnimatorTriggerState entry in TriggerStates)
            {
                if (m_triggers.Remove(StringToHash(entry.Trigger)))
                {
                    m_state = entry;
                    m_stateTime = 0;
                }
            }
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): Animator, AnimatorStateInfo, legacy Animation.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // every state "plays" for this long (simulated seconds), so code waiting for normalizedTime >= 1 proceeds
        internal const float StateLength = 0.5f;

        [NonSerialized] string m_state = "";
        [NonSerialized] float m_stateStart = Time.time;
        [NonSerialized] readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        // an integer parameter set to a new value moves the controller to that value's state on its next update (the next frame)
        [NonSerialized] string m_next;
        [NonSerialized] int m_nextFrame;
        float m_speed = 1f;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName ?? "";
            m_next = null;
            float nt = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_stateStart = Time.time - nt * StateLength;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_next != null && Time.frameCount >= m_nextFrame) Play(m_next);
            float elapsed = Math.Max(0f, (Time.time - m_stateStart) * (m_speed <= 0f ? 0f : m_speed));
            return new AnimatorStateInfo(m_state, StateLength, elapsed / StateLength);
        }

        public void SetInteger(string name, int value)
        {
            // a value set in an earlier frame has moved the controller to its state by now, looked at or not
            GetCurrentAnimatorStateInfo(0);
            if (!(m_params.TryGetValue(name, out var old) && old is int i && i == value)) { m_next = name + "=" + value; m_nextFrame = Time.frameCount + 1; }
            m_params[name] = value;
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_name;
        readonly float m_length;
        readonly float m_normalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            m_name = name ?? "";
            m_length = length;
            m_normalizedTime = normalizedTime;
        }

        public float length => m_length;
        public float normalizedTime => m_normalizedTime;
        public int nameHash => Animator.StringToHash("Base Layer." + m_name);
    }

    // legacy Animation component: nothing ever plays
    public class Animation : Behaviour
    {
        public bool isPlaying => false;
    }

    public partial class Component
    {
        // Unity 4-era shortcut: the object's legacy Animation component (null when it has none)
        public Animation animation => gameObject.GetComponent<Animation>();
    }
}

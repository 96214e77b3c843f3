// Stand-in for the Unity engine (UnityEngine): ParticleSystem and the legacy ParticleEmitter / ParticleAnimator.
using System;

namespace UnityEngine
{
    // Nothing is drawn. Stand-in defaults: not looping, duration 1 s, lifetime 1 s, so effects end by themselves;
    // with playOnAwake (default) a system counts as playing from its creation until Play/Stop/Pause is called.
    public class ParticleSystem : Component
    {
        Color m_startColor = Color.white;
        float m_startSize = 1f, m_startSpeed = 5f, m_gravityModifier, m_startLifetime = 1f, m_duration = 1f;
        bool m_loop, m_playOnAwake = true;
        [NonSerialized] bool m_controlled, m_playing, m_paused;
        [NonSerialized] float m_playStart = Time.time;

        public Color startColor { get => m_startColor; set => m_startColor = value; }
        public float startSize { get => m_startSize; set => m_startSize = value; }
        public float startSpeed { get => m_startSpeed; set => m_startSpeed = value; }
        public float gravityModifier { get => m_gravityModifier; set => m_gravityModifier = value; }

        bool Running => m_controlled ? m_playing : m_playOnAwake && !IsNull(gameObject) && gameObject.activeInHierarchy;

        // a non-looping system stops by itself once duration + startLifetime have passed
        public bool isPlaying => Running && !m_paused && (m_loop || Time.time - m_playStart < m_duration + m_startLifetime);
        public bool isStopped => !isPlaying && !m_paused;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (!m_paused || !Running) m_playStart = Time.time;
            m_controlled = true;
            m_playing = true;
            m_paused = false;
            if (withChildren) foreach (var p in ChildSystems()) p.Play(false);
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            m_controlled = true;
            m_playing = false;
            m_paused = false;
            if (withChildren) foreach (var p in ChildSystems()) p.Stop(false);
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            if (Running) m_paused = true;
            m_playing = Running;
            m_controlled = true;
            if (withChildren) foreach (var p in ChildSystems()) p.Pause(false);
        }

        /// <summary>
        /// Clear does nothing here because no particles exist; Unity removes every particle the
        /// system has already emitted.
        /// </summary>
        public void Clear() { }

        ParticleSystem[] ChildSystems()
        {
            var all = gameObject.GetComponentsInChildren<ParticleSystem>(true);
            return Array.FindAll(all, p => !ReferenceEquals(p, this));
        }
    }

    /// <summary>
    /// ParticleEmitter and ParticleAnimator only hold the values they are given, and nothing is
    /// emitted or moved; Unity's legacy components spawn and animate particles from these settings.
    /// </summary>
    public class ParticleEmitter : Component
    {
        float m_minSize = 0.1f, m_maxSize = 0.1f;
        Vector3 m_localVelocity, m_rndVelocity, m_worldVelocity;

        public float minSize { get => m_minSize; set => m_minSize = value; }
        public float maxSize { get => m_maxSize; set => m_maxSize = value; }
        public Vector3 localVelocity { get => m_localVelocity; set => m_localVelocity = value; }
        public Vector3 rndVelocity { get => m_rndVelocity; set => m_rndVelocity = value; }
        public Vector3 worldVelocity { get => m_worldVelocity; set => m_worldVelocity = value; }
    }

    public class ParticleAnimator : Component
    {
        Vector3 m_force, m_rndForce;

        public Vector3 force { get => m_force; set => m_force = value; }
        public Vector3 rndForce { get => m_rndForce; set => m_rndForce = value; }
    }
}

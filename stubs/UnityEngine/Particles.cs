// Stand-in for the Unity engine (UnityEngine): ParticleSystem and the legacy ParticleEmitter / ParticleAnimator.
using System;

namespace UnityEngine
{
    // Nothing is drawn. Stand-in defaults: not looping, duration 1 s, lifetime 1 s, so effects end by themselves;
    // with playOnAwake (default) a system counts as playing from its creation until Play/Stop/Pause is called.
    public class ParticleSystem : Component
    {
        Color m_startColor = Color.white;
        float m_startSize = 1f, m_startSpeed = 5f, m_gravityModifier, m_startLifetime = 1f, m_duration = 1f, m_playbackSpeed = 1f;
        bool m_loop, m_playOnAwake = true;
        [NonSerialized] bool m_controlled, m_playing, m_paused;
        [NonSerialized] float m_playStart = Time.time;

        public Color startColor { get => m_startColor; set => m_startColor = value; }
        public float startSize { get => m_startSize; set => m_startSize = value; }
        public float startSpeed { get => m_startSpeed; set => m_startSpeed = value; }
        public float startLifetime { get => m_startLifetime; set => m_startLifetime = value; }
        public float gravityModifier { get => m_gravityModifier; set => m_gravityModifier = value; }
        public float duration { get => m_duration; set => m_duration = value; }
        public bool loop { get => m_loop; set => m_loop = value; }
        public bool playOnAwake { get => m_playOnAwake; set => m_playOnAwake = value; }
        public float playbackSpeed { get => m_playbackSpeed; set => m_playbackSpeed = value; }
        public bool enableEmission { get; set; } = true;
        public int particleCount => 0;
        public float time => Running ? Time.time - m_playStart : 0f;

        bool Running => m_controlled ? m_playing : m_playOnAwake && !IsNull(gameObject) && gameObject.activeInHierarchy;

        // a non-looping system stops by itself once duration + startLifetime have passed
        public bool isPlaying => Running && !m_paused && (m_loop || Time.time - m_playStart < m_duration + m_startLifetime);
        public bool isPaused => m_paused;
        public bool isStopped => !isPlaying && !m_paused;
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren) => isPlaying;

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

        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }

        ParticleSystem[] ChildSystems()
        {
            var all = gameObject.GetComponentsInChildren<ParticleSystem>(true);
            return Array.FindAll(all, p => !ReferenceEquals(p, this));
        }
    }

    public class ParticleEmitter : Component
    {
        float m_minSize = 0.1f, m_maxSize = 0.1f, m_minEnergy = 3f, m_maxEnergy = 3f, m_minEmission = 50f, m_maxEmission = 50f;
        Vector3 m_localVelocity, m_rndVelocity, m_worldVelocity;
        bool m_emit = true;

        public float minSize { get => m_minSize; set => m_minSize = value; }
        public float maxSize { get => m_maxSize; set => m_maxSize = value; }
        public float minEnergy { get => m_minEnergy; set => m_minEnergy = value; }
        public float maxEnergy { get => m_maxEnergy; set => m_maxEnergy = value; }
        public float minEmission { get => m_minEmission; set => m_minEmission = value; }
        public float maxEmission { get => m_maxEmission; set => m_maxEmission = value; }
        public Vector3 localVelocity { get => m_localVelocity; set => m_localVelocity = value; }
        public Vector3 rndVelocity { get => m_rndVelocity; set => m_rndVelocity = value; }
        public Vector3 worldVelocity { get => m_worldVelocity; set => m_worldVelocity = value; }
        public bool emit { get => m_emit; set => m_emit = value; }
        public bool enabled { get; set; } = true;
        public int particleCount => 0;
        public void Emit() { }
        public void Emit(int count) { }
        public void ClearParticles() { }
    }

    public class ParticleAnimator : Component
    {
        Vector3 m_force, m_rndForce;
        bool m_autodestruct;

        public Vector3 force { get => m_force; set => m_force = value; }
        public Vector3 rndForce { get => m_rndForce; set => m_rndForce = value; }
        public bool autodestruct { get => m_autodestruct; set => m_autodestruct = value; }
        public float damping { get; set; } = 1f;
        public bool doesAnimateColor { get; set; }
    }

    public class ParticleRenderer : Renderer { }
}

// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip (nothing is heard; a source that doesn't loop ends once its clip's length has passed).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float m_length;

        public AudioClip() { }

        internal AudioClip(string name, float length) { this.name = name; m_length = length; }

        public float length => m_length;
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_clip;
        float m_volume = 1f;
        bool m_loop;
        [NonSerialized] bool m_playing;
        [NonSerialized] float m_start;
        [NonSerialized] int m_timeSamples;
        [NonSerialized] bool m_paused;
        [NonSerialized] float m_pausedAt;

        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
        public bool loop { get => m_loop; set => m_loop = value; }

        // true after Play until Stop or Pause, and for a source that doesn't loop, until its clip's length has passed
        public bool isPlaying => m_playing && (m_loop || Time.time <= m_start + (m_clip != null ? m_clip.length : 0f));
        public int timeSamples { get => m_timeSamples; set => m_timeSamples = Math.Max(0, value); }

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay) { m_playing = true; m_paused = false; m_start = Time.time + delay; }
        public void Stop() { m_playing = false; m_paused = false; m_timeSamples = 0; }
        public void Pause() { m_paused = isPlaying; m_pausedAt = Time.time; m_playing = false; }

        // goes on from where Pause stopped it; a source that wasn't playing when paused stays silent
        public void UnPause() { if (!m_paused) return; m_paused = false; m_playing = true; m_start += Time.time - m_pausedAt; }
    }
}

// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip, AudioListener (nothing is heard).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float m_length;
        int m_frequency = 44100;
        int m_channels = 2;

        public AudioClip() { }

        internal AudioClip(string name, float length) { this.name = name; m_length = length; }

        public float length => m_length;
        public int samples => (int)(m_length * m_frequency);
        public int frequency => m_frequency;
        public int channels => m_channels;
        public bool isReadyToPlay => true;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip(name, frequency > 0 ? (float)lengthSamples / frequency : 0f) { m_channels = channels, m_frequency = frequency };
    }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public class AudioSource : Behaviour
    {
        AudioClip m_clip;
        float m_volume = 1f, m_pitch = 1f;
        bool m_loop, m_mute, m_playOnAwake = true;
        [NonSerialized] bool m_playing;
        [NonSerialized] int m_timeSamples;

        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
        public float pitch { get => m_pitch; set => m_pitch = value; }
        public bool loop { get => m_loop; set => m_loop = value; }
        public bool mute { get => m_mute; set => m_mute = value; }
        public bool playOnAwake { get => m_playOnAwake; set => m_playOnAwake = value; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }

        // true after Play until Stop or Pause
        public bool isPlaying => m_playing;
        public int timeSamples { get => m_timeSamples; set => m_timeSamples = Math.Max(0, value); }
        public float time
        {
            get => m_clip == null || m_clip.frequency == 0 ? 0f : (float)m_timeSamples / m_clip.frequency;
            set => m_timeSamples = m_clip == null ? 0 : (int)(value * m_clip.frequency);
        }

        public void Play() => m_playing = true;
        public void Play(ulong delay) => m_playing = true;
        public void PlayDelayed(float delay) => m_playing = true;
        public void PlayScheduled(double time) => m_playing = true;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_playing = false; m_timeSamples = 0; }
        public void Pause() => m_playing = false;
        public void UnPause() => m_playing = true;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

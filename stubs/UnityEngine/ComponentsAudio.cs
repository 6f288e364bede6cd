// Stand-in for UnityEngine (AudioModule): AudioClip, AudioSource (plays on the unscaled clock, nothing is heard), AudioListener.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length; [SerializeField] int m_Frequency = 44100, m_Channels = 2;
        public float length { get => m_Length; set => m_Length = value; }
        public int frequency => m_Frequency;
        public int channels => m_Channels;
        public int samples => (int)(m_Length * m_Frequency);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, m_Channels = channels, m_Frequency = frequency, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    // Playing lasts the clip's length (forever when looping or the clip has no length) on the unscaled clock.
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1, m_Pitch = 1;
        [SerializeField] bool m_Loop, m_Mute, m_PlayOnAwake = true;
        [NonSerialized] bool playing, paused; [NonSerialized] float startedAt, offset;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        float Elapsed => paused ? offset : offset + (Time.unscaledTime - startedAt) * Math.Abs(m_Pitch);
        bool Ended => !m_Loop && m_Clip != null && m_Clip.length > 0 && Elapsed >= m_Clip.length;
        public bool isPlaying => playing && !paused && !Ended;
        public float time
        {
            get { if (!playing) return offset; float e = Elapsed, len = m_Clip != null ? m_Clip.length : 0; return len <= 0 ? e : m_Loop ? e % len : Math.Min(e, len); }
            set { offset = Math.Max(0, value); startedAt = Time.unscaledTime; }
        }
        public void Play() { playing = true; paused = false; offset = 0; startedAt = Time.unscaledTime; }
        /// <summary>
        /// The delay argument is ignored and playback starts at once, while Unity's Play(ulong)
        /// starts after that many samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); offset = -delay; }
        public void Stop() { playing = false; paused = false; offset = 0; }
        public void Pause() { if (playing && !paused) { offset = Elapsed; paused = true; } }
        public void UnPause() { if (paused) { paused = false; startedAt = Time.unscaledTime; } }
        /// <summary>
        /// Empty in this stub, so nothing plays and no state changes, while Unity plays the clip
        /// once on this source alongside whatever it is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }
}

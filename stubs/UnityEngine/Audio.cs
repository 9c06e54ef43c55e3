// Stand-in for the Unity engine's audio: AudioClip, AudioSource (play state timed by the clip's length) and UnityEngine.Audio's AudioMixer/AudioMixerGroup.

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value) => true;
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt, offset;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Played => !playing ? offset : offset + (Time.realtimeSinceStartup - startedAt) * System.Math.Abs(pitch);

        public bool isPlaying => playing && clip != null && (loop ? clip.length > 0f : Played < clip.length);

        public float time
        {
            get
            {
                float t = Played, len = clip != null ? clip.length : 0f;
                return len <= 0f ? 0f : loop ? t % len : System.Math.Min(t, len);
            }
            set { offset = System.Math.Max(0f, value); startedAt = Time.realtimeSinceStartup; }
        }

        public void Play()
        {
            if (clip == null) return;
            if (playing) offset = 0f;
            playing = true; startedAt = Time.realtimeSinceStartup;
        }

        public void Stop() { playing = false; offset = 0f; }
    }
}

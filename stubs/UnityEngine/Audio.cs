// Stand-in for the engine's audio types (AudioClip, AudioSource, AudioListener): they keep their state and play nothing; a played clip counts as playing for its length in game time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { name = ""; }

        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
    }

    public class AudioSource : Behaviour
    {
        private float _startTime = float.NegativeInfinity;
        private bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get { return _playing ? Time.time - _startTime : 0f; } set { _startTime = Time.time - value; } }
        public int priority { get; set; } = 128;
        public bool ignoreListenerVolume { get; set; }

        public bool isPlaying => _playing && (loop || (clip != null && Time.time - _startTime < clip.length));

        public void Play() { _playing = clip != null; _startTime = Time.time; }
        public void Play(ulong delay) => Play();
        public void Stop() { _playing = false; }
        public void Pause() { _playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

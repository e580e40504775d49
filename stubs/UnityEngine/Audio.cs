// Stand-in for the engine's audio types (AudioClip, AudioSource, AudioListener): they keep their state and play nothing; a played clip counts as playing for its length in game time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { name = ""; }

        public float length { get; set; }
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

        public bool isPlaying => _playing && (loop || (clip != null && Time.time - _startTime < clip.length));

        public void Play() { _playing = clip != null; _startTime = Time.time; }
        public void Stop() { _playing = false; }
    }
}

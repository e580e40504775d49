// Stand-in for the engine's ParticleSystem: it keeps its settings and play state; no particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _playing;
        private bool _paused;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float startRotation { get; set; }
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public float time { get; set; }
        public int maxParticles { get; set; } = 1000;
        public int particleCount => 0;

        public bool isPlaying => _playing;
        public bool isPaused => _paused;
        public bool isStopped => !_playing && !_paused;

        public void Play() => Play(true);
        public void Play(bool withChildren) { _playing = true; _paused = false; if (withChildren) ForChildren(p => p.Play(false)); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { _playing = false; _paused = false; if (withChildren) ForChildren(p => p.Stop(false)); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (_playing) { _playing = false; _paused = true; } if (withChildren) ForChildren(p => p.Pause(false)); }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { time = t; }
        public void Emit(int count) { }
        public bool IsAlive() => _playing;
        public bool IsAlive(bool withChildren) => _playing;

        private void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) action(p);
        }
    }
}

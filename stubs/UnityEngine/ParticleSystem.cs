// Stand-in for the engine's ParticleSystem: it keeps its settings and play state; no particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _playing;
        private bool _paused;

        public float startSize { get; set; } = 1f;

        public void Play(bool withChildren) { _playing = true; _paused = false; if (withChildren) ForChildren(p => p.Play(false)); }
        public void Stop(bool withChildren) { _playing = false; _paused = false; if (withChildren) ForChildren(p => p.Stop(false)); }
        public void Pause(bool withChildren) { if (_playing) { _playing = false; _paused = true; } if (withChildren) ForChildren(p => p.Pause(false)); }

        private void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) action(p);
        }
    }
}

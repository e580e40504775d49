// Stand-in for the engine's ParticleSystem: it keeps its settings; no particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1f;
    }
}

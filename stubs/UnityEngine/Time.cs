// Stand-in for the engine's Time: game time advanced by the frame loop in fixed steps (no wall clock).
namespace UnityEngine
{
    /// <summary>
    /// Time moves only through Advance steps; realtimeSinceStartup sums unscaled steps, not Unity's
    /// wall clock.
    /// </summary>
    public static class Time
    {
        private static float s_timeScale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            realtimeSinceStartup += step;
            deltaTime = step * s_timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            s_timeScale = 1f;
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}

// Stand-in for the engine's Random: a seedable, deterministic generator (System.Random under a seed).
namespace UnityEngine
{
    public static class Random
    {
        private static int s_seed;
        private static System.Random s_random = new System.Random(0);

        public static int seed
        {
            get { return s_seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            s_seed = seed;
            s_random = new System.Random(seed);
        }

        /// <summary>Float in [min, max) (max excluded).</summary>
        public static float Range(float min, float max) => min + (float)s_random.NextDouble() * (max - min);

        /// <summary>Int in [min, max) (max excluded); min when the range is empty.</summary>
        public static int Range(int min, int max) => max <= min ? min : s_random.Next(min, max);

        public static float value => (float)s_random.NextDouble();

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_random.NextDouble() * System.Math.PI * 2.0;
                double r = System.Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)));
            }
        }
    }
}

// Stand-in for the engine's QualitySettings, RenderSettings and Gizmos: they hold their state; nothing is drawn.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_level = 2;

        // The project's quality levels of its Android build, by the names the game picks them by.
        public static string[] names => new[] { "AndroidLow", "AndroidMedium", "AndroidHigh" };
        public static int GetQualityLevel() => s_level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

// Stand-in for the engine's Screen: a 1024x768 screen unless the Player or a test sets another size.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;

        internal static void Reset()
        {
            width = 1024;
            height = 768;
        }
    }
}

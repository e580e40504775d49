// Stand-in for the engine's Input: a device with no touches, no keys and no mouse buttons pressed (nothing here queues input).
namespace UnityEngine
{
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;

        internal static void Reset()
        {
            multiTouchEnabled = true;
        }

        /// <summary>No key is ever down, so none is released.</summary>
        public static bool GetKeyUp(KeyCode key) => false;

        public static bool GetMouseButton(int button) => false;

        public static int touchCount => 0;
    }
}

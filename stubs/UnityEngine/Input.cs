// Stand-in for the engine's Input: a device with no touches and no keys pressed, unless the Player or a test queues input (SetKey, SetMouseButton, SetMousePosition, SetTouches).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_queuedKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_previousKeys = new HashSet<KeyCode>();
        private static readonly bool[] s_queuedButtons = new bool[3];
        private static readonly bool[] s_buttons = new bool[3];
        private static readonly bool[] s_previousButtons = new bool[3];
        private static Touch[] s_touches = new Touch[0];
        private static Vector3 s_mousePosition;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool touchSupported => true;

        // ---- queueing (Player and tests); queued state takes effect at the next frame ----

        /// <summary>Holds (true) or releases (false) a key from the next frame on; GetKeyDown / GetKeyUp answer in the frame where it changed.</summary>
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) s_queuedKeys.Add(key); else s_queuedKeys.Remove(key); }

        /// <summary>Holds or releases a mouse button (0 left, 1 right, 2 middle) from the next frame on.</summary>
        public static void SetMouseButton(int button, bool pressed) => s_queuedButtons[button] = pressed;

        /// <summary>Moves the mouse pointer (screen pixels) at once.</summary>
        public static void SetMousePosition(Vector3 position) => s_mousePosition = position;

        /// <summary>The touches on the screen from now on (none clears them).</summary>
        public static void SetTouches(params Touch[] touches) => s_touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];

        internal static void BeginFrame()
        {
            s_previousKeys = s_keys;
            s_keys = new HashSet<KeyCode>(s_queuedKeys);
            for (int i = 0; i < 3; i++) { s_previousButtons[i] = s_buttons[i]; s_buttons[i] = s_queuedButtons[i]; }
        }

        internal static void Reset()
        {
            s_queuedKeys.Clear();
            s_keys.Clear();
            s_previousKeys.Clear();
            for (int i = 0; i < 3; i++) s_queuedButtons[i] = s_buttons[i] = s_previousButtons[i] = false;
            s_touches = new Touch[0];
            s_mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }

        // ---- reading ----
        public static bool GetKey(KeyCode key) => s_keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key) && !s_previousKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_keys.Contains(key) && s_previousKeys.Contains(key);
        public static bool anyKey => s_keys.Count > 0 || s_buttons[0] || s_buttons[1] || s_buttons[2];
        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode k in s_keys) if (!s_previousKeys.Contains(k)) return true;
                for (int i = 0; i < 3; i++) if (s_buttons[i] && !s_previousButtons[i]) return true;
                return false;
            }
        }

        public static bool GetMouseButton(int button) => s_buttons[button];
        public static bool GetMouseButtonDown(int button) => s_buttons[button] && !s_previousButtons[button];
        public static bool GetMouseButtonUp(int button) => !s_buttons[button] && s_previousButtons[button];
        public static Vector3 mousePosition => s_mousePosition;

        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static Touch GetTouch(int index) => s_touches[index];
    }
}

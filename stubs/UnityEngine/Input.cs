// Stand-in for the engine's Input: a touch device. It reports the touches and the key that the host
// (the Player's input steps) or a test feeds, as a device would, and nothing when none is fed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    /// <summary>One finger on the screen in this frame.</summary>
    public struct Touch
    {
        public int fingerId;
        /// <summary>Screen position in pixels.</summary>
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly List<Touch> s_touches = new List<Touch>();
        private static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        internal static void Reset()
        {
            multiTouchEnabled = true;
            s_touches.Clear();
            s_keysUp.Clear();
        }

        /// <summary>True in the frame the key was released.</summary>
        public static bool GetKeyUp(KeyCode key) => s_keysUp.Contains(key);

        /// <summary>Button 0 is down while a finger touches the screen, as on a touch device.</summary>
        public static bool GetMouseButton(int button) => button == 0 && s_touches.Count > 0;

        /// <summary>The fingers on the screen this frame, counting one that lifted in this frame.</summary>
        public static int touchCount => s_touches.Count;

        public static Touch GetTouch(int index) => s_touches[index];

        // ---- the device's side: the host or a test feeds these before the frame runs ----

        /// <summary>A finger goes down at a screen point.</summary>
        public static void BeginTouch(int fingerId, Vector2 position)
        {
            s_touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
        }

        /// <summary>A finger that is down moves to a screen point.</summary>
        public static void MoveTouch(int fingerId, Vector2 position)
        {
            int i = Find(fingerId);
            Touch t = s_touches[i];
            t.position = position;
            if (t.phase != TouchPhase.Began) t.phase = TouchPhase.Moved;
            s_touches[i] = t;
        }

        /// <summary>A finger lifts; it is still counted in this frame.</summary>
        public static void EndTouch(int fingerId)
        {
            int i = Find(fingerId);
            Touch t = s_touches[i];
            t.phase = TouchPhase.Ended;
            s_touches[i] = t;
        }

        /// <summary>A key is pressed and released.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            s_keysUp.Add(key);
        }

        /// <summary>At the end of a frame: lifted fingers go, the others stand still, released keys are forgotten.</summary>
        internal static void EndFrame()
        {
            s_touches.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < s_touches.Count; i++)
            {
                Touch t = s_touches[i];
                t.phase = TouchPhase.Stationary;
                s_touches[i] = t;
            }
            s_keysUp.Clear();
        }

        private static int Find(int fingerId)
        {
            int i = s_touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) throw new System.ArgumentException("No finger " + fingerId + " is down");
            return i;
        }
    }
}

// Stand-in for the engine's player loop: the frame loop the Player and the tests call (fixed steps, so runs repeat exactly).
using System;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Length of one frame in seconds of real time; game time advances by FixedStep * Time.timeScale.</summary>
        public static float FixedStep { get; set; } = 1f / 30f;

        /// <summary>When true, exceptions thrown by game code in life-cycle calls and coroutines are rethrown after being logged (the engine only logs them).</summary>
        public static bool RethrowExceptions { get; set; }

        /// <summary>Runs one frame: time, Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame waits, input's end of frame, destroys, level load.</summary>
        public static void RunFrame()
        {
            Time.Advance(FixedStep);
            foreach (MonoBehaviour mb in Engine.LiveBehaviours())
            {
                if (mb._destroyed || !mb._onEnableCalled || mb._started) continue;
                mb._started = true;
                Engine.CallMessage(mb, "Start");
            }
            Call("FixedUpdate");
            Call("Update");
            Scheduler.RunCoroutines(false);
            Animation.AdvanceAll(Time.deltaTime);
            Call("LateUpdate");
            Scheduler.RunCoroutines(true);
            Input.EndFrame();
            Engine.ProcessDestroys();
            Application.ProcessLevelLoad();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        /// <summary>Destroys every object, clears coroutines, resets Time, Random, Input and Screen (for tests).</summary>
        public static void Reset()
        {
            Engine.ResetAll();
            Scheduler.Reset();
            Time.Reset();
            Random.InitState(0);
            Input.Reset();
            Screen.Reset();
            Application.ResetLevel();
            Resources.Reset();
            PlayerPrefs.Reset();
        }

        private static void Call(string message)
        {
            foreach (MonoBehaviour mb in Engine.LiveBehaviours())
                if (!mb._destroyed && mb._onEnableCalled && mb._started) Engine.CallMessage(mb, message);
        }
    }
}

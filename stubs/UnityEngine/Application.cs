// Stand-in for the engine's Application: paths on this machine, settings from environment variables, level loading (scenes are not written: a loaded level holds what the host's sceneBuilder builds), the log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback s_logCallback;
        private static string s_contentRoot;
        private static string s_pendingLevel;
        private static int s_pendingIndex = -1;
        private static AsyncOperation s_pendingOperation;

        /// <summary>Replaces the log handler, as the engine's old call did (null removes it).</summary>
        public static void RegisterLogCallback(LogCallback handler)
        {
            s_logCallback = handler;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (s_logCallback != null) s_logCallback(condition, stackTrace, type);
        }

        // ---- paths ----

        /// <summary>The folder holding Assets/: env GAME_CONTENT_ROOT, else the first folder up from the program or the current directory that has Assets/.</summary>
        internal static string ContentRoot
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_CONTENT_ROOT");
                if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
                if (s_contentRoot != null) return s_contentRoot;
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                {
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return s_contentRoot = d.FullName;
                }
                return s_contentRoot = Directory.GetCurrentDirectory();
            }
        }

        public static string dataPath => Path.Combine(ContentRoot, "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>env GAME_DATA_PATH, else a folder under the user's local application data; created on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GameData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // ---- settings ----

        /// <summary>env GAME_PLATFORM (a RuntimePlatform name), else Android.</summary>
        public static RuntimePlatform platform => ParseEnv("GAME_PLATFORM", RuntimePlatform.Android);

        /// <summary>env GAME_SYSTEM_LANGUAGE (a SystemLanguage name), else English.</summary>
        public static SystemLanguage systemLanguage => ParseEnv("GAME_SYSTEM_LANGUAGE", SystemLanguage.English);

        private static T ParseEnv<T>(string name, T fallback) where T : struct
        {
            string v = Environment.GetEnvironmentVariable(name);
            T r;
            return !string.IsNullOrEmpty(v) && Enum.TryParse(v, true, out r) ? r : fallback;
        }

        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>env GAME_NETWORK (a NetworkReachability name), else NotReachable: the device is offline unless told otherwise.</summary>
        public static NetworkReachability internetReachability => ParseEnv("GAME_NETWORK", NetworkReachability.NotReachable);
        public static string unityVersion => "4.6.0f3";
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => Debug.Log("Application.Quit");
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        /// <summary>Nothing is drawn, so there is nothing to capture; the request is logged.</summary>
        public static void CaptureScreenshot(string filename, int superSize = 0) => Debug.Log("Application.CaptureScreenshot: " + filename);

        // ---- levels: scenes are not written; the host's sceneBuilder builds a level's objects ----
        public static string loadedLevelName { get; private set; } = "";
        public static int loadedLevel { get; private set; }
        public static bool isLoadingLevel => s_pendingLevel != null || s_pendingIndex >= 0;

        /// <summary>Loads at the end of the frame: every root object not marked DontDestroyOnLoad is destroyed, the host builds the level's objects, then OnLevelWasLoaded(index) is sent.</summary>
        public static void LoadLevel(string name) { s_pendingLevel = name ?? ""; s_pendingIndex = -1; }
        public static void LoadLevel(int index) { s_pendingLevel = null; s_pendingIndex = index; }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            return s_pendingOperation = new AsyncOperation();
        }

        /// <summary>Additive loads add the scene's objects; the scenes are empty here, so nothing changes.</summary>
        public static void LoadLevelAdditive(string name) { }
        public static void LoadLevelAdditive(int index) { }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }

        /// <summary>The host's part of opening a level: builds the scene's objects by the level's name (the Player sets it; the scenes themselves are not written).</summary>
        public static Action<string> sceneBuilder;

        internal static void ProcessLevelLoad()
        {
            if (!isLoadingLevel) return;
            string name = s_pendingLevel;
            int index = s_pendingIndex;
            AsyncOperation op = s_pendingOperation;
            s_pendingLevel = null;
            s_pendingIndex = -1;
            s_pendingOperation = null;
            Engine.UnloadScene();
            loadedLevelName = name ?? "";
            loadedLevel = index >= 0 ? index : 0;
            if (sceneBuilder != null) sceneBuilder(loadedLevelName);
            if (op != null) op.Complete();
            Engine.SendToAll("OnLevelWasLoaded", loadedLevel);
        }

        /// <summary>The host's part when the app goes to the background (true) and comes back (false): OnApplicationPause is sent to every active object.</summary>
        public static void SendPause(bool paused)
        {
            Engine.SendToAll("OnApplicationPause", paused);
        }

        internal static void ResetLevel()
        {
            s_pendingLevel = null;
            s_pendingIndex = -1;
            s_pendingOperation = null;
            loadedLevelName = "";
            loadedLevel = 0;
            targetFrameRate = -1;
        }
    }
}

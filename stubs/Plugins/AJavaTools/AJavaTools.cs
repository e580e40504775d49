// Stands in for the Android bridge (the game's calls into the phone): files folder, locale, build
// properties, prompts, toasts and progress indicators. Real values where this machine has them, the
// "nothing/no" answer otherwise; what a phone would show is logged.
using System.Reflection;
using Zenmetor.Plugins.ApplicationData;
using Zenmetor.Plugins.AZenmetor;
using Locale = Zenmetor.AJavaTools.DeviceLocale;

namespace AJavaTools
{
    public static class GameInfo
    {
        /// <summary>The folder the game keeps its files in (see GAME_FILES_PATH).</summary>
        public static string GetFilesPath()
        {
            return FilesFolder.Get();
        }

        /// <summary>The version of the running program, empty when it has none.</summary>
        public static string GetVersionName()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return entry?.GetName().Version?.ToString() ?? string.Empty;
        }
    }

    public static class DeviceInfo
    {
        public static string GetDeviceLocale()
        {
            return Locale.Get();
        }

        public static void SetDeviceLocale(string language, string countryCode)
        {
            Locale.Set(language, countryCode);
        }

        /// <summary>The device's memory in megabytes: this machine's memory.</summary>
        public static int GetTotalMemoryMB()
        {
            return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        }

        /// <summary>The device's processor cores: this machine's.</summary>
        public static int GetProcessorCount()
        {
            return System.Environment.ProcessorCount;
        }
    }

    /// <summary>Build properties: this machine runs no store build, so there are none.</summary>
    public static class Properties
    {
        public static string GetBuildTag()
        {
            return string.Empty;
        }

        public static string GetBuildType()
        {
            return string.Empty;
        }

        public static bool IsBuildGoogle()
        {
            return false;
        }

        public static bool IsBuildAmazon()
        {
            return false;
        }

        public static string GetProperty(string name, string defaultValue)
        {
            return defaultValue;
        }
    }

    public static class UI
    {
        /// <summary>
        /// The phone's exit prompt; "resume" would call <paramref name="methodName"/> on the object
        /// named <paramref name="gameObjectName"/>. Nobody answers it here.
        /// </summary>
        public static void ShowExitPrompt(string gameObjectName, string methodName)
        {
            PluginLog.Log("AJavaTools", "exit prompt (resume: " + gameObjectName + "." + methodName + ")");
        }

        public static void ShowToast(string text)
        {
            PluginLog.Log("AJavaTools", "toast: " + text);
        }

        public static void StopIndeterminateProgress()
        {
            PluginLog.Log("AJavaTools", "progress indicator stopped");
        }

        /// <summary>The phone app's own string resources; there are none here.</summary>
        public static string GetString(string name)
        {
            return string.Empty;
        }
    }

    public static class Util
    {
        public static void RelaunchGame()
        {
            PluginLog.Log("AJavaTools", "relaunch requested");
        }
    }

    public static class Internet
    {
        /// <summary>The game's store page; there is none on this machine.</summary>
        public static string GetGameURL()
        {
            return string.Empty;
        }
    }

    public static class Backup
    {
        /// <summary>Tells the phone's backup service the files changed; they stay on this machine.</summary>
        public static void DataChanged()
        {
        }
    }
}

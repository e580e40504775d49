// Stands in for the phone's game services (sign-in, achievements, leaderboards, cloud save): the
// user is never signed in; sign-in is refused, and what needs an account is refused too (the cloud
// save has nothing to load).
using System;
using Zenmetor.Plugins.AZenmetor;

namespace Zenmetor.Plugins.ASocial
{
    public static class PlayGameServices
    {
        public static bool IsSignedIn
        {
            get { return false; }
        }

        /// <summary>
        /// The signed-in user's name; empty, as nobody is signed in.
        /// </summary>
        public static string PlayerName
        {
            get { return string.Empty; }
        }

        public static void SignIn()
        {
            PluginLog.Log("GameServices", "sign-in refused: no game services on this machine");
        }

        public static void ShowAchievements()
        {
            PluginLog.Log("GameServices", "achievements not shown: not signed in");
        }

        public static void ShowLeaderboards()
        {
            PluginLog.Log("GameServices", "leaderboards not shown: not signed in");
        }

        public static void UnlockAchievement(string achievementId)
        {
            PluginLog.Log("GameServices", "achievement " + achievementId + " not unlocked: not signed in");
        }

        public static void SaveToCloud(byte[] data)
        {
            PluginLog.Log("GameServices", "cloud save refused: not signed in");
        }

        /// <summary>
        /// Loads the save kept in the cloud; onLoaded gets its bytes, or null when there is none.
        /// Nobody is signed in here, so there is nothing to load.
        /// </summary>
        public static void LoadFromCloud(Action<byte[]> onLoaded)
        {
            PluginLog.Log("GameServices", "cloud load: nothing to load, not signed in");
            if (onLoaded != null) onLoaded(null);
        }
    }
}

// Stands in for the friend-challenges plugin: the platform has challenges, but the friends, their
// scores and the sending need a signed-in user, who never is here; those requests are refused.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenmetor.Plugins.AZenmetor;

namespace Zenmetor.Plugins.AChallenges
{
    /// <summary>
    /// The friends' scores on one leaderboard, as the plugin loads them.
    /// </summary>
    public class Leaderboard : ILeaderboard
    {
        public class Score
        {
            public string userId;
            public string userName;
            public long value;
            public Texture2D image;
        }

        public string id;
        public List<Score> scores = new List<Score>();
    }

    public static class Challenges
    {
        public static bool Supported
        {
            get { return true; }
        }

        /// <summary>
        /// Loads the signed-in user's friends' scores on the leaderboard and on the game's own
        /// leaderboard (the friends who play the game); onLoaded gets both, onFailed is called
        /// when they cannot be had. Nobody is signed in here, so it always fails.
        /// </summary>
        public static void LoadFriendsScores(string leaderboardId, Action<ILeaderboard, ILeaderboard> onLoaded, Action onFailed)
        {
            PluginLog.Log("Challenges", "friends' scores on '" + leaderboardId + "' not loaded: not signed in, no friends");
            if (onFailed != null) onFailed();
        }

        /// <summary>
        /// Challenges the friends to beat the score on the leaderboard; onSent is called once it is
        /// sent. Nobody is signed in here, so nothing is sent.
        /// </summary>
        public static void Send(string leaderboardId, List<string> userIds, long score, Action onSent)
        {
            PluginLog.Log("Challenges", "challenge on '" + leaderboardId + "' to " + userIds.Count + " friends not sent: not signed in");
        }
    }
}

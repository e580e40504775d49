using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenmetor.Plugins.ASocial;
using EventTypeConf = App.Configuration.Events.EventTypeConf;

/// <summary>
/// The player's side of the game services: sign-in, achievement progress reported by the game
/// (kept for the player, and passed on to the services when asked), and friends to challenge
/// in events.
/// </summary>
public class SocialHandler
{
    /// <summary>
    /// A friend that can be challenged: name, event score, picture, whether the game is installed
    /// and whether the player picked the friend.
    /// </summary>
    public class Player
    {
        public string name;
        public int score;
        public bool gameInstalled;
        public bool check;
        public Texture2D portrait;
    }

    /// <summary>
    /// What the handler tells about.
    /// </summary>
    public class Events
    {
        public Action<AchievementGCData> OnAchievementCompleted;
    }

    public readonly Events events = new Events();

    private CoreContext _core;

    public SocialHandler(CoreContext core)
    {
        _core = core;
    }

    /// <summary>
    /// The signed-in player's name.
    /// </summary>
    public string username
    {
        get { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Asks the game services to sign the player in; Handle_Update sends the achievements once
    /// they have.
    /// </summary>
    public void Login()
    {
        PlayGameServices.SignIn();
    }

    /// <summary>
    /// Each frame, while the player is signed in to the game services, passes every completed
    /// achievement not sent yet on to them; each is sent once and the core is marked for saving.
    /// </summary>
    public void Handle_Update(App app)
    {
        if (!PlayGameServices.IsSignedIn || _core.analytics == null)
        {
            return;
        }

        foreach (AchievementGCData data in _core.analytics.achievements)
        {
            if (data.IsCompleted() && !data.IsSent())
            {
                PlayGameServices.UnlockAchievement(data.GetReference().gcId);
                data.sent = true;
                app.saveFlags.Set(SaveManager.SaveType.Core);
            }
        }
    }

    /// <summary>
    /// At shutdown the handler drops the listeners of its events.
    /// </summary>
    public void Finish()
    {
        events.OnAchievementCompleted = null;
    }

    public bool ChallengesSupported(App app)
    {
        return Zenmetor.Plugins.AChallenges.Challenges.Supported;
    }

    public List<AchievementGCData> GetCompletedAchievementsForContext(AchievementContext context)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Loads the event's leaderboards of the player's friends; onFilled gets them, onFail is
    /// called when they cannot be had.
    /// </summary>
    public void GetFriendsForChallenge(EventTypeConf eventType, Action<ILeaderboard, ILeaderboard> onFilled, Action onFail)
    {
        throw new System.NotImplementedException();
    }

    public void UnSubscribeFromFriendsForChallengeActions(Action<ILeaderboard, ILeaderboard> onFilled, Action onFail)
    {
        throw new System.NotImplementedException();
    }

    public List<Player> GetFriendsForChallengeByLeaderboard(ILeaderboard leaderboard, ILeaderboard leaderboardStars)
    {
        throw new System.NotImplementedException();
    }

    public void ClearTmpVariables()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Sends the challenge of the event to the friends.
    /// </summary>
    public void ChallengesPlayersDialog(App app, EventTypeConf eventType, List<Player> players, Action onSent)
    {
        throw new System.NotImplementedException();
    }

    public void SendProgress()
    {
        throw new System.NotImplementedException();
    }

    public void ReportTutorialFinished(bool reportToSocialManager)
    {
        throw new System.NotImplementedException();
    }

    public void ReportBuyHero(string heroId, bool reportToSocialManager)
    {
        throw new System.NotImplementedException();
    }

    public void ReportHeroLevel(int level, bool reportToSocialManager)
    {
        throw new System.NotImplementedException();
    }

    public void ReportUpgradeItem(int upgrade, bool reportToSocialManager)
    {
        throw new System.NotImplementedException();
    }

    public void ReportKilledBoss(string bossId, bool reportToSocialManager)
    {
        throw new System.NotImplementedException();
    }

    public void ReportCompleteMission(string missionId, bool reportToSocialManager)
    {
        throw new System.NotImplementedException();
    }

    public void ReportMaxUpgradePassive(bool reportToSocialManager)
    {
        throw new System.NotImplementedException();
    }

    public void ReportMaxUpgradeActive(int percent, bool reportToSocialManager)
    {
        throw new System.NotImplementedException();
    }

    public void ReportWinBattles(int count)
    {
        throw new System.NotImplementedException();
    }

    public void ReportKilledMonsters(int count)
    {
        throw new System.NotImplementedException();
    }

    public void ReportCollectMoney(string currency, int amount)
    {
        throw new System.NotImplementedException();
    }

    public void ReportWinInRow(int count)
    {
        throw new System.NotImplementedException();
    }

    public void ReportCollectAllBags(int count)
    {
        throw new System.NotImplementedException();
    }

    public void ReportBruteForce(int count)
    {
        throw new System.NotImplementedException();
    }

    public void ReportPurchaseItems(int count)
    {
        throw new System.NotImplementedException();
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenmetor.Plugins.ASocial;
using Zenmetor.Plugins.AChallenges;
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
        public string id;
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

    /// <summary>
    /// Who waits for the friends' leaderboards asked for by GetFriendsForChallenge.
    /// </summary>
    private Action<ILeaderboard, ILeaderboard> _onFriendsFilled;
    private Action _onFriendsFail;

    /// <summary>
    /// The last leaderboards loaded for a challenge, kept until ClearTmpVariables.
    /// </summary>
    private ILeaderboard _friendsLeaderboard;
    private ILeaderboard _friendsStarsLeaderboard;

    public SocialHandler(CoreContext core)
    {
        _core = core;
    }

    /// <summary>
    /// The signed-in player's name.
    /// </summary>
    public string username
    {
        get { return PlayGameServices.PlayerName; }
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
        if (_core.analytics == null)
        {
            return;
        }

        if (SendCompleted())
        {
            app.saveFlags.Set(SaveManager.SaveType.Core);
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

    /// <summary>
    /// The completed achievements of the context that were not shown to the player yet.
    /// </summary>
    public List<AchievementGCData> GetCompletedAchievementsForContext(AchievementContext context)
    {
        return _core.analytics.achievements.FindAll(a => a.IsCompleted() && !a.IsShown() && null != a.GetReference() && a.GetReference().context == context);
    }

    /// <summary>
    /// Loads the event's leaderboards of the player's friends; onFilled gets them, onFail is
    /// called when they cannot be had. Both stay subscribed until
    /// UnSubscribeFromFriendsForChallengeActions. Leaderboards loaded before and not cleared
    /// by ClearTmpVariables are given at once.
    /// </summary>
    public void GetFriendsForChallenge(EventTypeConf eventType, Action<ILeaderboard, ILeaderboard> onFilled, Action onFail)
    {
        _onFriendsFilled += onFilled;
        _onFriendsFail += onFail;
        if (null != _friendsLeaderboard)
        {
            onFilled(_friendsLeaderboard, _friendsStarsLeaderboard);
            return;
        }
        Challenges.LoadFriendsScores(eventType.GCLeaderBoardId, Handle_FriendsScoresLoaded, Handle_FriendsScoresFailed);
    }

    public void UnSubscribeFromFriendsForChallengeActions(Action<ILeaderboard, ILeaderboard> onFilled, Action onFail)
    {
        _onFriendsFilled -= onFilled;
        _onFriendsFail -= onFail;
    }

    /// <summary>
    /// The friends on the event's leaderboard, with their scores; a friend who is also on the
    /// game's own leaderboard has the game installed.
    /// </summary>
    public List<Player> GetFriendsForChallengeByLeaderboard(ILeaderboard leaderboard, ILeaderboard leaderboardStars)
    {
        List<Player> players = new List<Player>();
        Leaderboard board = leaderboard as Leaderboard;
        Leaderboard starsBoard = leaderboardStars as Leaderboard;
        if (null == board)
        {
            return players;
        }

        foreach (Leaderboard.Score score in board.scores)
        {
            players.Add(new Player
            {
                id = score.userId,
                name = score.userName,
                score = (int)score.value,
                gameInstalled = null != starsBoard && starsBoard.scores.Exists(s => s.userId == score.userId),
                portrait = score.image
            });
        }
        return players;
    }

    /// <summary>
    /// Forgets the leaderboards loaded for the last challenge.
    /// </summary>
    public void ClearTmpVariables()
    {
        _friendsLeaderboard = null;
        _friendsStarsLeaderboard = null;
    }

    /// <summary>
    /// Sends the challenge of the event to the friends: beat the player's points of the event.
    /// </summary>
    public void ChallengesPlayersDialog(App app, EventTypeConf eventType, List<Player> players, Action onSent)
    {
        List<string> ids = players.ConvertAll(p => p.id);
        Challenges.Send(eventType.GCLeaderBoardId, ids, app.coreCtx.player.GetCurrency(eventType.currencyPointId), onSent);
    }

    private void Handle_FriendsScoresLoaded(ILeaderboard leaderboard, ILeaderboard leaderboardStars)
    {
        _friendsLeaderboard = leaderboard;
        _friendsStarsLeaderboard = leaderboardStars;
        LangUtils.InvokeEvent(_onFriendsFilled, _friendsLeaderboard, _friendsStarsLeaderboard);
    }

    private void Handle_FriendsScoresFailed()
    {
        LangUtils.InvokeEvent(_onFriendsFail);
    }

    public void SendProgress()
    {
        SendCompleted();
    }

    /// <summary>
    /// While signed in, passes each completed achievement not sent yet on to the game services;
    /// true when one was sent.
    /// </summary>
    private bool SendCompleted()
    {
        bool sent = false;
        if (!PlayGameServices.IsSignedIn)
        {
            return sent;
        }
        foreach (AchievementGCData data in _core.analytics.achievements)
        {
            if (data.IsCompleted() && !data.IsSent())
            {
                PlayGameServices.UnlockAchievement(data.GetReference().gcId);
                data.sent = true;
                sent = true;
            }
        }
        return sent;
    }

    public void ReportTutorialFinished(bool reportToSocialManager)
    {
        Count(AchievementType.TUTORIAL_FINISHED, null, 1, reportToSocialManager);
    }

    public void ReportBuyHero(string heroId, bool reportToSocialManager)
    {
        Count(AchievementType.BUY_HERO, heroId, 1, reportToSocialManager);
    }

    public void ReportHeroLevel(int level, bool reportToSocialManager)
    {
        Reach(AchievementType.HERO_LEVEL, level, reportToSocialManager);
    }

    public void ReportUpgradeItem(int upgrade, bool reportToSocialManager)
    {
        Reach(AchievementType.UPGRADE_ITEM, upgrade, reportToSocialManager);
    }

    public void ReportKilledBoss(string bossId, bool reportToSocialManager)
    {
        Count(AchievementType.KILLED_BOSS, bossId, 1, reportToSocialManager);
    }

    public void ReportCompleteMission(string missionId, bool reportToSocialManager)
    {
        Count(AchievementType.COMPLETE_MISSION, missionId, 1, reportToSocialManager);
    }

    public void ReportMaxUpgradePassive(bool reportToSocialManager)
    {
        Count(AchievementType.MAX_UPGRADE_PASSIVE, null, 1, reportToSocialManager);
    }

    public void ReportMaxUpgradeActive(int percent, bool reportToSocialManager)
    {
        Reach(AchievementType.MAX_UPGRADE_ACTIVE, percent, reportToSocialManager);
    }

    public void ReportWinBattles(int count)
    {
        Count(AchievementType.WIN_BATTLES, null, count, false);
    }

    public void ReportKilledMonsters(int count)
    {
        Count(AchievementType.KILLED_MONSTERS, null, count, false);
    }

    public void ReportCollectMoney(string currency, int amount)
    {
        Count(AchievementType.COLLECT_MONEY, currency, amount, false);
    }

    public void ReportWinInRow(int count)
    {
        Reach(AchievementType.WIN_IN_ROW, count, false);
    }

    public void ReportCollectAllBags(int count)
    {
        Count(AchievementType.COLLECT_ALL_BAGS, null, count, false);
    }

    public void ReportBruteForce(int count)
    {
        Count(AchievementType.BRUTE_FORCE, null, count, false);
    }

    public void ReportPurchaseItems(int count)
    {
        Count(AchievementType.PURCHASE_ITEMS, null, count, false);
    }

    /// <summary>
    /// Adds the amount to the progress of every achievement of the type whose param1 is empty or
    /// names what is reported.
    /// </summary>
    private void Count(AchievementType type, string param, int amount, bool reportToSocialManager)
    {
        Progress(type, param, data => data.progress + amount, reportToSocialManager);
    }

    /// <summary>
    /// Raises the progress of every achievement of the type to the value reached, when it is
    /// higher.
    /// </summary>
    private void Reach(AchievementType type, int value, bool reportToSocialManager)
    {
        Progress(type, null, data => Math.Max(data.progress, value), reportToSocialManager);
    }

    /// <summary>
    /// Sets the progress of the achievements not completed yet; one that reaches its maxValue is
    /// completed and told about, and sent at once when asked and signed in.
    /// </summary>
    private void Progress(AchievementType type, string param, Func<AchievementGCData, int> progress, bool reportToSocialManager)
    {
        foreach (AchievementGCRef reference in Reference.GetList<AchievementGCRef>())
        {
            if (reference.type != type || (!string.IsNullOrEmpty(reference.param1) && reference.param1 != param))
            {
                continue;
            }

            AchievementGCData data = _core.analytics.achievements.Find(a => a.refId == reference.id);
            if (null == data)
            {
                data = new AchievementGCData { refId = reference.id };
                _core.analytics.achievements.Add(data);
            }
            if (data.IsCompleted())
            {
                continue;
            }

            data.progress = progress(data);
            if (data.progress >= reference.maxValue)
            {
                data.complete = true;
                LangUtils.InvokeEvent(events.OnAchievementCompleted, data);
                if (reportToSocialManager)
                {
                    SendProgress();
                }
            }
        }
    }
}

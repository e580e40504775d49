using System;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Events, achievements and the game menu, booted on a save past the tutorial whose events are
/// open (the mission they wait for is won). Tests that move an event's dates build the
/// reference data again at their end.
/// </summary>
public class EventsAndMenusTests : SaveTests
{
    /// <summary>A save past the tutorial whose events are open: mission_encounter_1 is won.</summary>
    static string EventsOpen(string save)
    {
        // The runic items the won mission unlocks were already shown.
        save = BonusTaken(save).Replace("<featureVersions />",
            "<featureVersions><FeatureVersion><name>runicItem</name><version>1</version></FeatureVersion></featureVersions>");
        return EncounterWon(save);
    }

    /// <summary>Moves the event's dates; the other event is put in the past.</summary>
    static void Dates(string eventId, DateTime start, DateTime end)
    {
        foreach (EventRef ev in Reference.GetList<EventRef>())
        {
            ev.startDate = ev.id == eventId ? start : start.AddDays(-30);
            ev.endDate = ev.id == eventId ? end : start.AddDays(-29);
        }
    }

    /// <summary>Runs frames as the clock goes until the condition holds; false when it did not within the time.</summary>
    static bool RunUntilClock(Func<bool> condition, TimeSpan time)
    {
        DateTime giveUp = DateTime.UtcNow + time;
        while (!condition() && DateTime.UtcNow < giveUp)
        {
            Thread.Sleep(30);
            EngineLoop.RunFrame();
        }
        return condition();
    }

    static GameEventManager Events
    {
        get { return App.Instance().coreCtx.gameEventManager; }
    }

    static int Currency(string id)
    {
        return App.Instance().coreCtx.player.GetCurrency(id);
    }

    [Fact]
    public void AnEventStartsAndEndsByItsDatesOnTheTimeServersClock()
    {
        try
        {
            BootOn(EventsOpen, 0);
            DateTime now = TimeServer.GetUTCTime();
            Dates("event_head_hunter", now.AddSeconds(2), now.AddSeconds(4));

            EngineLoop.RunFrames(30);
            Assert.Null(Events.currentEvent);

            Assert.True(RunUntilClock(() => Events.currentEvent != null, TimeSpan.FromSeconds(5)));
            Assert.Equal("event_head_hunter", Events.currentEvent.eventId);
            Assert.True(TimeServer.GetUTCTime() > now.AddSeconds(2));

            Assert.True(RunUntilClock(() => Events.currentEvent == null, TimeSpan.FromSeconds(5)));
            Assert.True(TimeServer.GetUTCTime() > now.AddSeconds(4));
        }
        finally
        {
            Reference.Reset();
        }
    }

    [Fact]
    public void AnEventWinAddsItsMedalsAndPointsAndTheShopClaimsAnItemForThem()
    {
        try
        {
            BootOn(EventsOpen, 0);
            DateTime now = TimeServer.GetUTCTime();
            Dates("event_dungeon_keeper", now.AddDays(-1), now.AddDays(1));
            Assert.True(RunUntil(() => App.Instance() != null && App.Instance().mapCtx.started && Events.currentEvent != null, 900));

            Press("UICamera/OnMapButtonsBar(Clone)/Buttons/EventsButton");
            Press("UICamera/DungeonKeeperInfoDialog(Clone)/CloseButton");
            Press("UICamera/EventDifficultySelectionDialog(Clone)/Difficulties/Normal");
            Press("UICamera/DungeonKeeperDialog(Clone)/Missions/Container/DungeonKeeperMissionPlate(Clone)/StartButton");
            Press("UICamera/BattleStartDialog(Clone)/StartButton");
            // Once the result has shown, the challenge side window shows beside it.
            Assert.True(RunUntil(() => GameObject.Find("ChallengeSideWindow(Clone)/ChallengeButton") != null, 3000));

            // The battle's 10 medals at the normal difficulty's 1.5, and its points.
            Assert.Equal(15, Currency("currency_medal_1"));
            Assert.InRange(Currency("currency_ev_points_1"), 30, 100);

            Press("UICamera/WinLoseDialog(Clone)/MiddleBtn");
            Assert.True(RunUntil(() => GameObject.Find("UICamera/DungeonKeeperDialog(Clone)/ShopButton") != null, 900));
            Press("UICamera/DungeonKeeperDialog(Clone)/ShopButton");
            // The first offer, three iron for 10 medals, is the selected one.
            Press("UICamera/EventShopDialog(Clone)/Selected/ClaimButton");

            Assert.Equal(5, Currency("currency_medal_1"));
            Assert.Equal(3, Currency("currency_iron"));
            Assert.NotNull(GameObject.Find("UICamera/EventRewardDialog(Clone)"));
            Assert.Matches(@"<refId>currency_medal_1</refId>\s*<amount>5</amount>", SaveText);
        }
        finally
        {
            Reference.Reset();
        }
    }

    [Fact]
    public void TheBackKeyClosesTheDifficultiesThatFollowTheHowToPlayWithoutTheExitPrompt()
    {
        BootOn(EventsOpen, 600);
        Press("UICamera/OnMapButtonsBar(Clone)/Buttons/EventsButton");
        Press("UICamera/DungeonKeeperInfoDialog(Clone)/CloseButton");

        int exitPrompts = 0;
        UnityEngine.Application.RegisterLogCallback((text, stackTrace, type) => { if (text.Contains("exit prompt")) exitPrompts++; });
        try
        {
            Input.ReleaseKey(KeyCode.Escape);
            EngineLoop.RunFrames(30);
        }
        finally
        {
            UnityEngine.Application.RegisterLogCallback(null);
        }

        Assert.Null(GameObject.Find("UICamera/EventDifficultySelectionDialog(Clone)"));
        Assert.Equal(0, exitPrompts);
    }

    [Fact]
    public void AReportCompletesAnAchievementOnceAndItsToastShowsOnce()
    {
        BootOn(EventsOpen, 600);
        SocialHandler social = App.Instance().socialHandler;
        int completed = 0;
        social.events.OnAchievementCompleted += data => completed++;

        social.ReportWinBattles(1);
        EngineLoop.RunFrames(30);
        social.ReportWinBattles(1);
        EngineLoop.RunFrames(30);

        Assert.Equal(1, completed);
        Assert.Equal("First victory", GameObject.Find("UICamera/TipWindowPortrait(Clone)/Panel/Title").GetComponent<SpriteText>().Text);
        Assert.Contains(@"<AchievementGCData refId=""ach_first_win"" progress=""1"" sent=""false"" complete=""true"" shown=""true"" />", SaveText);
        // Shown, so a map or screen opened later doesn't show it again.
        Assert.Empty(social.GetCompletedAchievementsForContext(AchievementContext.MAP));
    }

    [Fact]
    public void TheGameMenusMusicSwitchIsKeptInTheSave()
    {
        BootOn(EventsOpen, 600);
        Press("UICamera/TopBar(Clone)/BackButton");
        Press("UICamera/GameMenu(Clone)/Shift/Switches/Music");

        Assert.False(App.Instance().isMusicEnabled);
        Assert.Contains("<isMusicEnabled>false</isMusicEnabled>", SaveText);

        // Booted again on that save, the music stays off and the menu's switch shows it.
        EngineLoop.Reset();
        Boot.Open();
        EngineLoop.RunFrames(600);
        Assert.False(App.Instance().isMusicEnabled);
        Press("UICamera/TopBar(Clone)/BackButton");
        Assert.NotNull(GameObject.Find("UICamera/GameMenu(Clone)/Shift/Switches/Music/Off"));
        Assert.Null(GameObject.Find("UICamera/GameMenu(Clone)/Shift/Switches/Music/On"));
    }
}

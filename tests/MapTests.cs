/*
 * Boots the game on a fresh save changed by the SaveTests string edits, runs engine frames until
 * the map has opened, then drives it through taps on world colliders and presses on UI controls.
 * Each test asserts on the contexts reached through App.Instance(), on scene objects found by
 * path, or on the save text. Every test starts with BootOnTheMap, because the map context only
 * exists once that boot has run.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map, booted as the Player boots it on a save: the one a fresh start writes, changed
/// as a player's progress would have changed it.
/// </summary>
public class MapTests : SaveTests
{
    /// <summary>Boots on the changed save until the map has opened.</summary>
    MapContext BootOnTheMap(Func<string, string> change)
    {
        // 600 frames is the whole boot budget. If the map is still closed after it, the next
        // assertion fails the test instead of letting it go on against a half-built map.
        BootOn(change, 600);
        Assert.True(App.Instance().mapCtx.started);
        return App.Instance().mapCtx;
    }

    [Fact]
    public void TutorialStage3EndsInTheCityWithTheTutorialAtStage4()
    {
        // The save stage 2 leaves: its stage completed.
        BootOnTheMap(AfterStage(Tutorial.Stage.STAGE_2_UI));
        // Resuming after stage 2 puts the tutorial at stage 3, the map stage, which the tap below
        // completes.
        Assert.Equal(Tutorial.Stage.STAGE_3_MAP, App.Instance().coreCtx.tutorial.stage);

        Tap("city_1");
        // Gives the city tap 150 frames to walk the hero there and advance the tutorial.
        EngineLoop.RunFrames(150);

        Assert.Equal(Tutorial.Stage.STAGE_4_DUNGEON, App.Instance().coreCtx.tutorial.stage);
        Assert.Contains("<stageCompleted>STAGE_3_MAP</stageCompleted>", SaveText);
    }

    [Fact]
    public void AMineTapWalksTheHeroThereAndGrabsItsGold()
    {
        MapContext map = BootOnTheMap(BonusTaken);
        // Conquering the mine directly stands in for winning its mission's battle, so its gold
        // becomes grabbable.
        MapMine mine = map.entities.Get<MapMine>("mine_1");
        // Won by its mission's battle.
        mine.Conquer(map);
        // The balance is read after Conquer, so the expected rise is the grab alone: 100 coins
        // with a goldIncome of 20 must end at 120.
        int soft = App.Instance().coreCtx.player.soft;

        Tap("Map_mine(Clone)");
        EngineLoop.RunFrames(150);

        Assert.Equal(soft + mine.goldIncome, App.Instance().coreCtx.player.soft);
        // The grab used up the waiting gold, so the mine cannot be grabbed again straight away.
        Assert.False(mine.CanBeGrabbed(map));
        Vector3 hero = GameObject.Find("Hero").transform.position;
        // A hero within 6 units of the mine counts as having walked there.
        Assert.InRange((hero - GameObject.Find("Map_mine(Clone)").transform.position).magnitude, 0f, 6f);
    }

    [Fact]
    public void AMineWonBeforeWithItsGoldWaitingShowsTheAttractingHighlight()
    {
        // The encounter is won, so the mine's mission is open; the mine was won and not grabbed.
        BootOnTheMap(save => EncounterWon(BonusTaken(save)).Replace("<isOwnedByPlayer>false</isOwnedByPlayer>", "<isOwnedByPlayer>true</isOwnedByPlayer>"));

        // The replace flips every isOwnedByPlayer flag in the save to true, the mine's included,
        // so it boots as won and ungrabbed.
        Assert.True(GameObject.Find("Map_mine(Clone)").GetComponent<Animation>().IsPlaying("aidle"));
    }

    [Fact]
    public void ATappedEncounterWalksTheHeroThereAndItsMissionStartsTheBattle()
    {
        BootOnTheMap(BonusTaken);
        // The encounter's position is read before the tap, to compare against where the hero
        // stops.
        Vector3 encounter = GameObject.Find("Map_encounter(Clone)").transform.position;

        Tap("Map_encounter(Clone)");
        EngineLoop.RunFrames(120);
        Vector3 hero = GameObject.Find("Hero").transform.position;
        Assert.InRange((hero - encounter).magnitude, 0f, 6f);
        // Arriving at the encounter opens its mission dialog, starting with the difficulty choice.
        Assert.NotNull(GameObject.Find("UICamera/DifficultySelectionDialog(Clone)"));

        Press("UICamera/DifficultySelectionDialog(Clone)/StartButton");
        // Each Press already runs 30 frames, which lets the battle start dialog appear between the
        // two presses.
        Press("UICamera/BattleStartDialog(Clone)/StartButton");
        EngineLoop.RunFrames(300);

        Assert.True(App.Instance().dungeonCtx.started);
        Assert.Equal("battle_encounter_1", App.Instance().dungeonCtx.currentBattle.battleId);
    }

    [Fact]
    public void AMissionLockedByStarsAsksForThemAtStart()
    {
        MapContext map = BootOnTheMap(BonusTaken);
        // The portal's mission needs 2 stars; a fresh player has none.
        new MapAction_OpenMissionDialog(map, map.missionManager.GetMissionById("mission_portal_1")).Start();
        EngineLoop.RunFrames(30);

        Press("UICamera/DifficultySelectionDialog(Clone)/StartButton");

        Assert.NotNull(GameObject.Find("UICamera/StarsUnlockDialog(Clone)"));
        // The stars dialog is shown instead of a battle.
        Assert.False(App.Instance().dungeonCtx.started);
    }

    [Fact]
    public void AWonPortalBattleEndsThePortalTimer()
    {
        MapContext map = BootOnTheMap(BonusTaken);
        Mission mission = map.missionManager.GetMissionById("mission_portal_1");
        // Reports a win for the mission's first battle straight to the mission, without playing
        // it.
        mission.HandleBattleResult(mission.Battles(0), BattleResult.Win);
        EngineLoop.RunFrames(30);

        bool finished;
        // The finished flag is not checked; a NotPresent state shows the portal's timer was
        // removed.
        Assert.Equal(TimerState.NotPresent, map.app.globalTimers.CheckTimer(mission.timerId, out finished));
    }

    [Fact]
    public void TheBackKeyClosesTheMissionDialogAsItsCloseButtonDoes()
    {
        MapContext map = BootOnTheMap(BonusTaken);
        var open = new MapAction_OpenMissionDialog(map, map.missionManager.GetMissionById("mission_encounter_1"));
        open.Start();
        EngineLoop.RunFrames(30);

        // Escape acts as the back key here.
        Input.ReleaseKey(KeyCode.Escape);
        EngineLoop.RunFrames(30);

        Assert.Null(GameObject.Find("UICamera/DifficultySelectionDialog(Clone)"));
        Assert.False(map.app.difficultySelectionShown);
        // Closing by the back key also ends the action that opened the dialog.
        Assert.NotEqual(ActionState.Started, open.actionState);
    }
}

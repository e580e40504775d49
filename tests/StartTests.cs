/*
 * Boots the game on the base class's save folder and checks what a first boot leaves and what a
 * restart reloads. A fresh boot should build the references, write the save and start the
 * tutorial's dungeon; a restart should give a new App with the saved coins. A main save
 * overwritten with junk should still restart with 77 coins, read from a backup.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : SaveTests
{
    [Fact]
    public void FreshBootStartsTheTutorialAndARestartLoadsTheSave()
    {
        Boot.Open();
        EngineLoop.RunFrames(30);

        App app = App.Instance();
        Assert.True(Reference.built);
        Assert.NotNull(Reference.Find<BattleRef>(app.conf.tutorial.firstBattleId));
        Assert.True(File.Exists(Path.Combine(_files, "files", App.saveFileName)));
        Assert.Equal(Tutorial.Stage.STAGE_1_DUNGEON, app.coreCtx.tutorial.stage);
        Assert.True(app.dungeonCtx.started);

        app.coreCtx.player.soft = 123;
        app.Save(SaveManager.SaveType.All);
        App.Restart();
        EngineLoop.RunFrames(30);

        Assert.NotSame(app, App.Instance());
        Assert.Equal(123, App.Instance().coreCtx.player.soft);
        Assert.True(App.Instance().dungeonCtx.started);
    }

    [Fact]
    public void ACorruptSaveFallsBackToItsBackup()
    {
        Boot.Open();
        EngineLoop.RunFrames(30);
        // The first save went to a backup too; once that backup is over 40 s old the next save
        // writes the other one.
        string backup = Path.Combine(_files, "files", App.saveFileName_backup2);
        File.SetLastWriteTimeUtc(backup, DateTime.UtcNow.AddMinutes(-2));
        App.Instance().coreCtx.player.soft = 77;
        App.Instance().Save(SaveManager.SaveType.All);

        // Only the main file is spoiled, so the 77 coins can come only from a backup.
        File.WriteAllText(Path.Combine(_files, "files", App.saveFileName), "not a save");
        App.Restart();
        EngineLoop.RunFrames(30);

        Assert.Equal(77, App.Instance().coreCtx.player.soft);
    }
}

using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests that boot the game as the Player does, on a save a fresh start writes, changed as a
/// player's progress would have changed it; temporary save folders.
/// </summary>
public abstract class SaveTests : IDisposable
{
    protected readonly string _files = Path.Combine(Path.GetTempPath(), "save-tests-" + Guid.NewGuid().ToString("N"));

    protected SaveTests()
    {
        Environment.SetEnvironmentVariable("GAME_FILES_PATH", Path.Combine(_files, "files"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(_files, "data"));
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(_files, true);
    }

    protected string SaveText
    {
        get { return File.ReadAllText(Path.Combine(_files, "files", App.saveFileName)); }
    }

    /// <summary>Writes a fresh save, changes its text, and boots on it for the frames.</summary>
    protected void BootOn(Func<string, string> change, int frames)
    {
        Boot.Open();
        EngineLoop.RunFrames(5);
        EngineLoop.Reset();
        string save = Path.Combine(_files, "files", App.saveFileName);
        File.WriteAllText(save, change(File.ReadAllText(save)));
        foreach (string backup in Directory.GetFiles(Path.GetDirectoryName(save), App.saveFileName + "_*"))
        {
            File.Delete(backup);
        }
        Boot.Open();
        EngineLoop.RunFrames(frames);
    }

    /// <summary>A save whose tutorial has completed the stage, so that it resumes at the next one.</summary>
    protected static Func<string, string> AfterStage(Tutorial.Stage stage)
    {
        return save => save.Replace("<stage>STAGE_1_DUNGEON</stage>", "<stage>" + stage + "</stage>")
            .Replace("<stageCompleted>STAGE_UNDEF</stageCompleted>", "<stageCompleted>" + stage + "</stageCompleted>");
    }

    /// <summary>A save past the tutorial: it has no tutorial any more.</summary>
    protected static string PastTheTutorial(string save)
    {
        return Regex.Replace(save, @"\s*<Entity xsi:type=""Tutorial"">.*?</Entity>", "", RegexOptions.Singleline);
    }

    /// <summary>A save past the tutorial whose daily bonus is taken today, so that its dialog doesn't stop the map.</summary>
    protected static string BonusTaken(string save)
    {
        return PastTheTutorial(save).Replace("<lastDBSavedTime>0001-01-01T00:00:00</lastDBSavedTime>",
            "<lastDBSavedTime>" + DateTime.Now.ToString("s") + "</lastDBSavedTime>");
    }

    /// <summary>The save with mission_encounter_1 won at the easy difficulty.</summary>
    protected static string EncounterWon(string save)
    {
        return Regex.Replace(save, @"(<Id>mission_encounter_1</Id>\s*<StarsUnlockedManually>false</StarsUnlockedManually>\s*<MaxDifficultyCompleted>)Uncompleted", "${1}Easy");
    }

    /// <summary>One finger down on the world object's collider, lifted the next frame.</summary>
    protected static void Tap(string name)
    {
        Vector2 point = ScreenListing.ScreenPoint(GameObject.Find(name).GetComponent<Collider>()).Value;
        Input.BeginTouch(0, point);
        EngineLoop.RunFrame();
        Input.EndTouch(0);
        EngineLoop.RunFrame();
    }

    /// <summary>A tap on the UI control at the path, as the toolkit's tap.</summary>
    protected static void Press(string path)
    {
        Assert.True(GameObject.Find(path).GetComponent<ControlBase>().SimulatePress());
        EngineLoop.RunFrames(30);
    }

    /// <summary>Runs frames until the condition holds; false when it did not within the frames.</summary>
    protected static bool RunUntil(Func<bool> condition, int frames)
    {
        for (int i = 0; i < frames && !condition(); i++)
        {
            EngineLoop.RunFrame();
        }
        return condition();
    }
}

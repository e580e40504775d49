/*
 * Each test boots the game against temporary file and data folders named through environment
 * variables and runs five frames. It records every gesture the InputAdapter raises in _gestures.
 * Touches are fed through Input one frame at a time. The last test starts a level load behind the
 * loading splash whose context finishes only when the test allows it. Dispose resets the loop and
 * deletes the folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Driving the booted game: the device's touches through InputAdapter, and a load behind the splash.</summary>
public class InputTests : IDisposable
{
    readonly string _files = Path.Combine(Path.GetTempPath(), "input-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Filled by the handler subscribed in the constructor; the tests add their own handlers beside
    /// it.
    /// </summary>
    readonly List<AppInput> _gestures = new List<AppInput>();
    App _app;

    public InputTests()
    {
        Environment.SetEnvironmentVariable("GAME_FILES_PATH", Path.Combine(_files, "files"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(_files, "data"));
        EngineLoop.Reset();
        Boot.Open();
        EngineLoop.RunFrames(5);
        _app = App.Instance();
        _app.inputAdapter.OnAppInput += _gestures.Add;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(_files, true);
    }

    [Fact]
    public void AFedTapIsATouchDownThenATouchTapWhileTheFingerStillCounts()
    {
        int touchesAtTap = -1;
        // The count is read while the tap is being raised; the assertion of 1 shows that the
        // lifted finger still counts at that moment.
        _app.inputAdapter.OnAppInput += g => { if (g is TouchTap) touchesAtTap = _app.inputAdapter.GetCurrentTouchesCount(); };
        Input.BeginTouch(0, new Vector2(200, 300));
        EngineLoop.RunFrame();
        Input.EndTouch(0);
        EngineLoop.RunFrame();
        // An extra frame lets any late gesture arrive, so the exact count of two means something.
        EngineLoop.RunFrame();

        Assert.Equal(2, _gestures.Count);
        Assert.IsType<TouchDown>(_gestures[0]);
        TouchTap tap = Assert.IsType<TouchTap>(_gestures[1]);
        Assert.Equal(new Vector2(200, 300), tap.Position);
        Assert.Equal(1, touchesAtTap);

        // A touch held past the tap time is no tap.
        _gestures.Clear();
        // Finger 1 is held for 30 frames, one second at 1/30 s a frame.
        Input.BeginTouch(1, new Vector2(200, 300));
        EngineLoop.RunFrames(30);
        Input.EndTouch(1);
        EngineLoop.RunFrame();
        Assert.IsType<TouchDown>(Assert.Single(_gestures));
    }

    [Fact]
    public void AFedDragIsOneTouchMoveThatSpinsTheFingerRotatorAndIsReleased()
    {
        Transform anchor = new GameObject("HeroAnchor").transform;
        // The rectangle spans 1024 by 768 and so holds every touch point fed below.
        new FingerRotator().Attach(_app, new Rect(0, 0, 1024, 768), anchor, null);
        var deltas = new List<Vector2>();
        bool released = false;
        _app.inputAdapter.OnAppInput += g =>
        {
            // The handlers hang on the TouchMove itself when it is raised, so deltas collects each
            // later update.
            if (g is TouchMove) { g.OnUpdate += m => deltas.Add(((TouchMove)m).Delta); g.OnRelease += m => released = true; }
        };

        Input.BeginTouch(0, new Vector2(100, 100));
        EngineLoop.RunFrame();
        // The touch moves to x = 140, 180 and 220, which is three steps of 40 pixels from 100.
        for (int x = 140; x <= 220; x += 40)
        {
            Input.MoveTouch(0, new Vector2(x, 100));
            EngineLoop.RunFrame();
        }
        Input.EndTouch(0);
        EngineLoop.RunFrame();

        TouchMove move = Assert.IsType<TouchMove>(Assert.Single(_gestures, g => g is TouchMove));
        Assert.Equal(new Vector2(220, 100), move.Position);
        // Updated each frame from the move on: 40 pixels a frame, then nothing in the frame it lifts.
        Assert.Equal(new[] { new Vector2(40, 0), new Vector2(40, 0), new Vector2(40, 0), Vector2.zero }, deltas.ToArray());
        Assert.True(released);
        // A non-zero yaw shows that the rotator turned the anchor from the drag.
        Assert.NotEqual(0f, anchor.rotation.eulerAngles.y);
        Assert.DoesNotContain(_gestures, g => g is TouchTap);
    }

    [Fact]
    public void ALevelLoadFinishesBehindTheSplashOnceItsContextIsDone()
    {
        bool contextDone = false, finished = false;
        var load = new ActionLoadingSplashTurnOn(() =>
        {
            // The level waits for the context operation, which reports done only once contextDone
            // is set.
            var level = new ActionLoadLevel("GlobalMap", new TimeContextAsyncOperation(1f, () => contextDone), ActionLoadLevel.WaitType.WAIT_BOTH, true);
            level.OnFinish += a => finished = true;
            level.Start();
        });
        load.Start();
        // After 60 frames the scene has loaded, but the context is not done yet, so the load must
        // still be unfinished.
        EngineLoop.RunFrames(60);

        Assert.Equal("GlobalMap", UnityEngine.Application.loadedLevelName);
        Assert.True(_app.loadingNow);
        Assert.NotNull(GameObject.Find("LoadingSplash").GetComponent<LoadingGUI>());
        Assert.False(finished);

        contextDone = true;
        // Two frames are enough after the context reports done for the load to finish and the
        // splash to go.
        EngineLoop.RunFrames(2);
        Assert.True(finished);
        Assert.False(_app.loadingNow);
        Assert.Null(GameObject.Find("LoadingSplash"));
    }
}

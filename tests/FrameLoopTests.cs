/*
 * Each test resets the engine loop, adds a UnityApplication, starts a timed action and steps
 * frames to see when its OnFinish fires.
 */
using UnityEngine;
using Xunit;

public class FrameLoopTests
{
    public FrameLoopTests()
    {
        EngineLoop.Reset();
        new GameObject("App").AddComponent<UnityApplication>();
    }

    [Fact]
    public void DelayRunsOnScaledGameTime()
    {
        bool finished = false;
        var delay = new ActionDelaySec(1f);
        delay.OnFinish += action => finished = true;
        Time.timeScale = 0.5f;

        delay.Start();
        // At 1/30 s a frame and a time scale of 0.5, 45 frames make 0.75 scaled seconds, which is
        // too few; 65 frames make about 1.08, which is enough.
        EngineLoop.RunFrames(45);
        Assert.False(finished);
        EngineLoop.RunFrames(20);

        Assert.True(finished);
    }

    [Fact]
    public void OneFrameWaitFinishesOnTheNextFrame()
    {
        int finishedAt = -1;
        var wait = new ActionWait1Frame();
        wait.OnFinish += action => finishedAt = Time.frameCount;

        EngineLoop.RunFrame();
        int startedAt = Time.frameCount;
        wait.Start();
        EngineLoop.RunFrame();

        Assert.Equal(startedAt + 1, finishedAt);
    }
}

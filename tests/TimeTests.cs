/*
 * Checks that a timer registered on GlobalTimers fires its callback once real time passes, with
 * the app on the time server's clock rather than local time. Also checks the DD_HH_MM_SS text for
 * 90 seconds.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class TimeTests : SaveTests
{
    [Fact]
    public void ATimerRunsOutOnTheTimeServersClock()
    {
        Boot.Open();
        EngineLoop.RunFrames(30);
        Assert.False(App.UseLocalTime());

        string ranOut = null;
        GlobalTimers timers = App.Instance().globalTimers;
        timers.RegisterTimerDurationFromNow("test_timer", 1);
        timers.AddTimerCallback("test_timer", id => ranOut = id);
        EngineLoop.RunFrame();
        Assert.Null(ranOut);
        Assert.Equal("01m30s", GlobalTimers.GetStringByTimeSpan(TimeSpan.FromSeconds(90), GlobalTimers.TimeFormat.DD_HH_MM_SS));

        // The timer runs on real time, told by the time server.
        DateTime giveUp = DateTime.UtcNow.AddSeconds(3);
        // The loop sleeps 50 ms between frames for up to 3 s, giving the one-second timer time to
        // expire.
        while (ranOut == null && DateTime.UtcNow < giveUp)
        {
            Thread.Sleep(50);
            EngineLoop.RunFrame();
        }
        Assert.Equal("test_timer", ranOut);
    }
}

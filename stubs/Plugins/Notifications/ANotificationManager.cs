// Stands in for the phone's local-notification service: notifications are never shown; each one the
// game schedules, and each cancelling of them all, is written to the log. Only the enabled setting is
// kept.
using System;
using Zenmetor.Plugins.AZenmetor;

public static class ANotificationManager
{
    /// <summary>Whether the phone would show the game's notifications.</summary>
    public static bool IsEnabled { get; private set; } = true;

    public static void SetEnabled(bool enabled)
    {
        IsEnabled = enabled;
        PluginLog.Log("Notifications", enabled ? "enabled" : "disabled");
    }

    /// <summary>Would schedule a notification <paramref name="delay"/> from now.</summary>
    public static void Schedule(TimeSpan delay, string text)
    {
        PluginLog.Log("Notifications", "scheduled in " + delay + ": " + text);
    }

    public static void CancelAll()
    {
        PluginLog.Log("Notifications", "all cancelled");
    }
}

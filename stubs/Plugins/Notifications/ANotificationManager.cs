// Stands in for the phone's local-notification service: notifications are never shown, so scheduling
// and cancelling them change nothing here; only the enabled setting is kept.
using System;

public static class ANotificationManager
{
    /// <summary>Whether the phone would show the game's notifications.</summary>
    public static bool IsEnabled { get; private set; } = true;

    public static void SetEnabled(bool enabled)
    {
        IsEnabled = enabled;
    }

    /// <summary>Would schedule a notification <paramref name="delay"/> from now.</summary>
    public static void Schedule(TimeSpan delay, string text)
    {
    }

    public static void CancelAll()
    {
    }
}

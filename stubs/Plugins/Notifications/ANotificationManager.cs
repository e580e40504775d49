// Stands in for the phone's local-notification service: notifications are kept in memory (with the
// UTC time they would fire) and never shown.
using System;
using System.Collections.Generic;

public static class ANotificationManager
{
    public sealed class Notification
    {
        internal Notification(int id, DateTime fireTimeUtc, string text)
        {
            Id = id;
            FireTimeUtc = fireTimeUtc;
            Text = text;
        }

        public int Id { get; }
        public DateTime FireTimeUtc { get; }
        public string Text { get; }
    }

    static readonly List<Notification> _scheduled = new List<Notification>();
    static int _lastId;

    /// <summary>Whether the phone would show the game's notifications.</summary>
    public static bool IsEnabled { get; private set; } = true;

    public static IReadOnlyList<Notification> Scheduled
    {
        get { return _scheduled.AsReadOnly(); }
    }

    public static void SetEnabled(bool enabled)
    {
        IsEnabled = enabled;
    }

    /// <summary>Schedules a notification <paramref name="delay"/> from now; returns its id.</summary>
    public static int Schedule(TimeSpan delay, string text)
    {
        _lastId++;
        _scheduled.Add(new Notification(_lastId, DateTime.UtcNow + delay, text));
        return _lastId;
    }

    public static void CancelAll()
    {
        _scheduled.Clear();
    }
}

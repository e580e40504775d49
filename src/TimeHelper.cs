using System;

/// <summary>
/// Time as the game trusts it (server time, or this device's clock where local time is used)
/// and calendar helpers over it.
/// </summary>
public static class TimeHelper
{
    /// <summary>
    /// True when the trusted time is known.
    /// </summary>
    public static bool HasTime()
    {
        return App.IsServerTimeAvailable();
    }

    /// <summary>
    /// The trusted current time (UTC).
    /// </summary>
    public static DateTime GetCurrentTime()
    {
        return App.GetTrustedCurrentTime();
    }

    public static DayOfWeek GetCurrentDayOfTheWeek()
    {
        return GetCurrentTime().DayOfWeek;
    }

    /// <summary>
    /// Midnight at the start of the next such weekday after today.
    /// </summary>
    public static DateTime GetNextDay(DayOfWeek day)
    {
        return GetNextDay(GetCurrentTime(), day);
    }

    /// <summary>
    /// Midnight at the start of the next such weekday after the date's day: from a Saturday, the
    /// next Saturday is 7 days later.
    /// </summary>
    public static DateTime GetNextDay(DateTime from, DayOfWeek day)
    {
        int days = ((int)day - (int)from.DayOfWeek + 7) % 7;
        if (days == 0)
        {
            days = 7;
        }
        return from.Date.AddDays(days);
    }

    /// <summary>
    /// True when the time lies between start and end, both included.
    /// </summary>
    public static bool IsInRange(DateTime start, DateTime end, DateTime time)
    {
        return start <= time && time <= end;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Named countdown timers on the trusted clock (App.GetTrustedCurrentTime), kept in the save:
/// hero training, mine grab and overtake, mission cooldowns. A callback added for a timer is
/// called once, on the first frame after the timer has run out.
/// </summary>
public class GlobalTimers : MonoBehaviour
{
    public enum TimeFormat
    {
        DD_HH_MM_SS,
        XX_UNITS
    }

    /// <summary>
    /// One timer: it runs from start for durationSeconds.
    /// </summary>
    [Serializable]
    public class TimerData
    {
        public string id;
        public long startTicks;
        public long durationSeconds;

        public DateTime end
        {
            get { return new DateTime(startTicks).AddSeconds(durationSeconds); }
        }
    }

    [Serializable]
    [System.Xml.Serialization.XmlType("GlobalTimers.SaveData")]
    public class SaveData
    {
        public List<TimerData> timers = new List<TimerData>();
    }

    private Dictionary<string, TimerData> _timers = new Dictionary<string, TimerData>();
    private Dictionary<string, Action<string>> _callbacks = new Dictionary<string, Action<string>>();

    /// <summary>
    /// Days, hours, minutes, seconds: each id's text puts its unit after a count ({0}).
    /// </summary>
    private static readonly string[] _timeUnitIds = { "IDS_TIME_DAYS", "IDS_TIME_HOURS", "IDS_TIME_MINUTES", "IDS_TIME_SECONDS" };

    /// <summary>
    /// Starts with no timers and no callbacks.
    /// </summary>
    public void Init()
    {
        _timers.Clear();
        _callbacks.Clear();
    }

    public DateTime CurrentTime()
    {
        return App.GetTrustedCurrentTime();
    }

    /// <summary>
    /// Starts (or restarts) the timer to run out the given seconds from now.
    /// </summary>
    public void RegisterTimerDurationFromNow(string id, int seconds)
    {
        _timers[id] = new TimerData { id = id, startTicks = CurrentTime().Ticks, durationSeconds = seconds };
    }

    public void UnregisterTimer(string id)
    {
        _timers.Remove(id);
        _callbacks.Remove(id);
    }

    public void AddTimerCallback(string id, Action<string> callback)
    {
        Action<string> existing;
        _callbacks.TryGetValue(id, out existing);
        _callbacks[id] = existing + callback;
    }

    /// <summary>
    /// finished tells whether a present timer has run out; it is false otherwise.
    /// </summary>
    public TimerState CheckTimer(string id, out bool finished)
    {
        finished = false;
        TimerData timer;
        if (id == null || !_timers.TryGetValue(id, out timer))
            return TimerState.NotPresent;

        if (!App.IsServerTimeAvailable())
            return TimerState.PresentButUnavailable;

        finished = CurrentTime() >= timer.end;
        return TimerState.Present;
    }

    /// <summary>
    /// Time until the timer runs out, zero once it has or when there is no timer.
    /// </summary>
    public TimeSpan TimeLeft(string id)
    {
        TimerData timer;
        if (id == null || !_timers.TryGetValue(id, out timer))
            return TimeSpan.Zero;

        TimeSpan left = timer.end - CurrentTime();
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    /// <summary>
    /// The whole length the timer was started with; zero when there is no timer.
    /// </summary>
    public TimeSpan GetTimerDuration(string id)
    {
        TimerData timer;
        if (id == null || !_timers.TryGetValue(id, out timer))
            return TimeSpan.Zero;

        return TimeSpan.FromSeconds(timer.durationSeconds);
    }

    /// <summary>
    /// Brings the timer's end nearer by time. free only tells whether the player paid for it.
    /// </summary>
    public void SpeedupTimer(string id, TimeSpan time, bool free)
    {
        TimerData timer;
        if (_timers.TryGetValue(id, out timer))
            timer.startTicks -= time.Ticks;
    }

    /// <summary>
    /// Makes every timer run out now.
    /// </summary>
    public void FinishAllTimers()
    {
        long now = CurrentTime().Ticks;
        foreach (var timer in _timers.Values)
            timer.startTicks = now - TimeSpan.FromSeconds(timer.durationSeconds).Ticks;
    }

    public void FlushTimersToLog()
    {
        foreach (var timer in _timers.Values)
            Debug.Log(string.Format("Timer {0}: ends {1}, left {2}", timer.id, timer.end, TimeLeft(timer.id)));
    }

    public SaveData Serialize()
    {
        var data = new SaveData();
        data.timers.AddRange(_timers.Values);
        return data;
    }

    /// <summary>
    /// Replaces the timers with the saved ones; false when there is nothing saved.
    /// </summary>
    public bool Deserialize(SaveData data)
    {
        if (data == null || data.timers == null)
            return false;

        _timers.Clear();
        data.timers.ForEach(t => _timers[t.id] = t);
        return true;
    }

    /// <summary>
    /// DD_HH_MM_SS gives every unit from the largest one in the time down to the seconds, two
    /// digits each (01m30s, 01d00h00m05s); XX_UNITS gives the whole count of the largest one only
    /// (1h, 5m).
    /// </summary>
    public static string GetStringByTimeSpan(TimeSpan time, TimeFormat format)
    {
        int[] values = { time.Days, time.Hours, time.Minutes, time.Seconds };
        int first = 0;
        while (first < values.Length - 1 && values[first] == 0)
            first++;

        if (format == TimeFormat.XX_UNITS)
            return Strings.GetStringFormat(_timeUnitIds[first], values[first]);

        string text = "";
        for (int i = first; i < values.Length; i++)
            text += Strings.GetStringFormat(_timeUnitIds[i], values[i].ToString("D2"));
        return text;
    }

    /// <summary>
    /// What a timer label shows while the trusted time is not known.
    /// </summary>
    public static string GetStringForUnavailableTime()
    {
        return Strings.GetString("IDS_TIME_UNAVAILABLE");
    }

    private void Update()
    {
        if (_callbacks.Count == 0 || !App.IsServerTimeAvailable())
            return;

        DateTime now = CurrentTime();
        var due = new List<string>();
        foreach (var pair in _callbacks)
        {
            TimerData timer;
            if (_timers.TryGetValue(pair.Key, out timer) && now >= timer.end)
                due.Add(pair.Key);
        }

        foreach (var id in due)
        {
            // An earlier callback may have unregistered this timer (a mine's overtake drops its grab timer).
            Action<string> callback;
            if (!_callbacks.TryGetValue(id, out callback))
                continue;
            _callbacks.Remove(id);
            callback(id);
        }
    }
}

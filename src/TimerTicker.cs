using System;
using UnityEngine;

/// <summary>
/// The countdown shown over a map entity while its timer runs.
/// Each frame it shows the time left (rewritten when the seconds change), or the "time
/// unavailable" text while the trusted time is not known; once the timer has run out or is gone
/// the countdown goes. It stands over its map point through the map camera's UIObjectLocator.
/// </summary>
public class TimerTicker : MonoBehaviour
{
    public SpriteText timerText;

    private string _timerId;
    private int _seconds;

    public void Init(string timerId)
    {
        _timerId = timerId;
        // No seconds value matches, so the first update writes the text.
        _seconds = int.MinValue;

        UIObjectLocator.Locate(transform);

        // Called once by hand so the label is filled before the first frame.
        Update();
    }

    private void Update()
    {
        GlobalTimers timers = App.Instance().globalTimers;
        bool finished;
        TimerState state = timers.CheckTimer(_timerId, out finished);

        if (TimerState.Present == state && !finished)
        {
            TimeSpan timeLeft = timers.TimeLeft(_timerId);
            if (_seconds != timeLeft.Seconds)
            {
                _seconds = timeLeft.Seconds;
                timerText.Text = GlobalTimers.GetStringByTimeSpan(timeLeft, GlobalTimers.TimeFormat.DD_HH_MM_SS);
            }
        }
        else if (TimerState.PresentButUnavailable == state)
        {
            if (_seconds != -1)
            {
                _seconds = -1;
                timerText.Text = GlobalTimers.GetStringForUnavailableTime();
            }
        }
        else
        {
            // The ticker came from GameObjectCache, so it goes back there.
            GameObjectCache.Destroy(gameObject);
        }
    }
}

/// <summary>
/// What GlobalTimers.CheckTimer finds for an id: no timer, a timer (its out flag tells whether it
/// has run out), or a timer whose time cannot be trusted now. OK, STARTED and Finished are the
/// names callers use for a present timer.
/// </summary>
public enum TimerState
{
    NotPresent,
    Present,
    PresentButUnavailable,
    OK = Present,
    STARTED = Present,
    Finished = Present
}

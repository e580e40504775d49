/// <summary>
/// What GlobalTimers.CheckTimer finds for an id: a timer (its out flag tells whether it has run
/// out), no timer, or a timer whose time cannot be trusted now. A present timer is the default
/// value, which callers compare with default(TimerState); OK, STARTED and Finished are the names
/// callers use for it.
/// </summary>
public enum TimerState
{
    Present,
    NotPresent,
    PresentButUnavailable,
    OK = Present,
    STARTED = Present,
    Finished = Present
}

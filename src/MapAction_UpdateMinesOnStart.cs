using UnityEngine;

/// <summary>
/// Brings the mines up to date when the map opens (timers run out while away).
/// A mine's timers outlive the map in the save, but their callbacks do not: a timer that ran out
/// is handled now, as MapMine.TimerHandler would have (an overtaken mine goes back to the enemy),
/// and a running one gets the handler again; a running grab timer also shows its countdown over
/// the mine.
/// </summary>
public class MapAction_UpdateMinesOnStart : GameAction
{
    private MapContext _ctx;

    public MapAction_UpdateMinesOnStart(MapContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        base.Start();

        foreach (var mine in _ctx.entities.GetAllOfType<MapMine>())
        {
            // The overtake timer goes first, since an overtaken mine also loses its grab timer.
            UpdateTimer(mine, mine.GetOvertakeTimerId());

            if (UpdateTimer(mine, mine.GetGrabTimerId()))
            {
                _ctx.AddTimerVisual(mine);
            }
        }

        Finish();
    }

    /// <summary>
    /// True when the timer still runs (or its time is not known now).
    /// </summary>
    private bool UpdateTimer(MapMine mine, string timerId)
    {
        bool finished;
        if (TimerState.NotPresent == _ctx.app.globalTimers.CheckTimer(timerId, out finished))
            return false;

        if (finished)
        {
            mine.TimerHandler(timerId);
            return false;
        }

        _ctx.app.globalTimers.AddTimerCallback(timerId, mine.TimerHandler);
        return true;
    }
}

/*
 * Models a map mine that the player captures and then collects gold from on a repeating cycle.
 * Conquer marks the mine owned, picks a random owning lifetime from the MineRef, and starts an
 * overtake timer. Grab adds the mine's income to the player's soft currency and starts a grab
 * timer based on goldIncomePeriod. Both timers call TimerHandler, which runs Overtake when the
 * overtake timer fires, refreshes the visual state and unregisters the fired timer. Overtake
 * clears ownership and drops both timers. Configure must run before goldIncome, Conquer or Grab,
 * because those read _ref and Configure is what loads it.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class MapMine : MapEntity
{
    [Serializable]
    [XmlType("MapMine.Configuration")]
    public new class Configuration : EntityConfiguration
    {
        public string mineId = "default_mine";
    }

    public bool isOwnedByPlayer = false;

    /// <summary>
    /// Loaded in Configure from the configured mineId; conquerBattleId falls back to a default id
    /// while it is still null.
    /// </summary>
    private MineRef _ref;

    public new Configuration GetCfg()
    {
        return cfg as Configuration;
    }

    public string conquerBattleId
    {
        get
        {
            return _ref == null ? "default_mine_battle" : _ref.battleId;
        }
    }

    public int goldIncome
    {
        get { return _ref.income; }
    }

    /// <summary>
    /// Copies only ownership from another MapMine; any other entity type leaves this one unchanged.
    /// </summary>
    public override void ApplyState(Entity other)
    {
        var otherMine = other as MapMine;

        if (otherMine != null)
        {
            isOwnedByPlayer = otherMine.isOwnedByPlayer;
        }
    }

    public override void Configure(EntityConfiguration cfg)
    {
        base.Configure(cfg);

        _ref = Reference.Get<MineRef>(GetCfg().mineId);
    }

    /// <summary>
    /// Active only when the mission manager has an active mission bound to this mine and the grab
    /// timer is either absent or already expired.
    /// </summary>
    public override bool IsActive(MapContext ctx)
    {
        Mission missionConnectedToMine = ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(this);
        if (missionConnectedToMine == null)
            return false;

        bool isTimerExpired = false;
        TimerState timerState = ctx.app.globalTimers.CheckTimer(GetGrabTimerId(), out isTimerExpired);
        if (timerState != TimerState.NotPresent && !isTimerExpired)
            return false;

        return true;
    }

    public override bool ShouldAttract(MapContext ctx)
    {
        return !isOwnedByPlayer;
    }

    public string GetGrabTimerId()
    {
        return id + "mine_grab";
    }

    public string GetOvertakeTimerId()
    {
        return id + "mine_over";
    }


    public override string GetMapTimerId(MapContext ctx)
    {
        return GetGrabTimerId();
    }

    /// <summary>
    /// Grabbable only while owned and either no grab timer is registered or it has expired;
    /// timerPresent is true only for TimerState.Present.
    /// </summary>
    public bool CanBeGrabbed(MapContext ctx)
    {
        bool expired = false;
        bool timerPresent = ctx.app.globalTimers.CheckTimer(GetGrabTimerId(), out expired) == TimerState.Present;
        return isOwnedByPlayer && ((expired && timerPresent) || !timerPresent);
    }

    public void Conquer(MapContext ctx)
    {
        if (!isOwnedByPlayer)
        {
            isOwnedByPlayer = true;

            // Float Random.Range, so any fractional value between the bounds can result; for
            // example 45.3 becomes RoundToInt(2718.0) = 2718 on the next line.
            var lifetime = UnityEngine.Random.Range(_ref.minOwningTime, _ref.maxOwningTime);

            ctx.app.globalTimers.RegisterTimerDurationFromNow(GetOvertakeTimerId(), Mathf.RoundToInt(lifetime * 60f));
            ctx.app.globalTimers.AddTimerCallback(GetOvertakeTimerId(), TimerHandler);

            GameAnalytics.Log_MINE_CAPTURED(ctx, this);
        }
    }

    public void Grab(MapContext ctx)
    {
        if (isOwnedByPlayer)
        {
            ctx.app.globalTimers.RegisterTimerDurationFromNow(GetGrabTimerId(), Mathf.RoundToInt(_ref.goldIncomePeriod * 60f));
            ctx.app.globalTimers.AddTimerCallback(GetGrabTimerId(), TimerHandler);
            ctx.app.coreCtx.player.soft += goldIncome;

            GameAnalytics.Log_MINE_GRABBED(ctx, this);

            ctx.app.gameNotifications.ResetLocalNotifications();
        }
    }

    public void Overtake(MapContext ctx)
    {
        if (isOwnedByPlayer)
        {
            isOwnedByPlayer = false;

            ctx.app.globalTimers.UnregisterTimer(GetGrabTimerId());
            ctx.app.globalTimers.UnregisterTimer(GetOvertakeTimerId());
        }
    }

    public void TimerHandler(string timerId)
    {
        // Only the overtake timer ends ownership; when the grab timer fires, only the visual state
        // is refreshed.
        if (timerId == GetOvertakeTimerId())
        {
            Overtake(App.Instance().mapCtx);
        }

        App.Instance().mapCtx.UpdateMapEntityVisualState(this);
        App.Instance().globalTimers.UnregisterTimer(timerId);
    }

    public bool RollOvertakeChance()
    {
        return RandomUtils.RaffleOff(0.1f);
    }

    public override MapEntityVisualState GetVisualState(MapContext ctx)
    {
        MapEntityVisualState baseState = base.GetVisualState(ctx);

        switch (baseState)
        {
            // A Common mine that can be grabbed is promoted to Highlighted; every other base state
            // passes through unchanged.
            case MapEntityVisualState.Common:
                {
                    return CanBeGrabbed(ctx) ? MapEntityVisualState.Highlighted : baseState;
                }
        }

        return baseState;
    }
}

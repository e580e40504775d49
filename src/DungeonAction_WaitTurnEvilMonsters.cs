/*
 * Holds its sequence until no actor whose origin team is MONSTERS is still turned evil. It checks
 * once on start and finishes at once if none is; otherwise it rechecks every actor each time one
 * turns back or is killed, and finishes when the check comes up empty.
 */
using UnityEngine;

/// <summary>
/// Waits until no monster is turned evil any more.
/// </summary>
public class DungeonAction_WaitTurnEvilMonsters : GameAction
{
    private DungeonContext _ctx;

    public DungeonAction_WaitTurnEvilMonsters(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        base.Start();

        if (!IsAnyMonsterTurnedToEvil())
        {
            Finish();
            return;
        }

        ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
        resolver.events.OnActorTurnBack += Handle_ActorChanged;
        resolver.events.OnActorKilled += Handle_ActorChanged;
    }

    /// <summary>
    /// A monster turned evil plays on the heroes' side; it comes back to be killed.
    /// </summary>
    private bool IsAnyMonsterTurnedToEvil()
    {
        foreach (Actor actor in _ctx.processes.Get<ActorsResolver>().allActors)
        {
            // Checking originTeam keeps the check to monsters only, whatever side a turned one
            // plays on now.
            if (Team.MONSTERS == actor.GetState().originTeam && actor.GetState().isTurnedToEvil)
            {
                return true;
            }
        }
        return false;
    }

    private void Handle_ActorChanged(Actor actor)
    {
        if (!IsAnyMonsterTurnedToEvil())
        {
            Finish();
        }
    }

    protected override void Release()
    {
        // Removal depends on the action having been started, the only path that can add these
        // listeners.
        if (actionState == ActionState.Started)
        {
            ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
            resolver.events.OnActorTurnBack -= Handle_ActorChanged;
            resolver.events.OnActorKilled -= Handle_ActorChanged;
        }

        base.Release();
    }
}

/*
 * Teleports a living actor to a position the pathfinding resolver picks, by queuing one
 * ActorActionTeleport whose callback moves the view there; a dead actor or a failed search
 * terminates the sequence.
 */
using static Vertex;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionChangePositionTeleport : ActorActionSequence
{
    private Actor _actor;

    public ActorActionChangePositionTeleport(ActorsResolver resolver, Actor actor) : base(resolver)
    {
        _actor = actor;
    }

    public void ChangePosition()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        DungeonPathfindingResolver pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

        bool flag;
        var pos = pfResolver.FindAnyPositionForTeleport(_actor, out flag);

        if (!flag)
        {
            Terminate();
            return;
        }

        _actor.GetView().MoveTo(pos);
    }

    override public void Start()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }
        // ChangePosition checks life again because it runs later, when the teleport step calls
        // back.
        cmds.Add(new ActorActionTeleport(_resolver, _actor, ()=> {
            ChangePosition();
        }));
       
        base.Start();
    }

}

/*
 * Moves a living, mobile actor to a random free spot near it and waits until its state says the
 * move is over. Start searches a ring around the actor on a pathfinding field that includes the
 * other moving obstacles, sends the autopilot to a randomly picked vertex, raises speed by a
 * configured percent and sets a countdown. Handle_Update then runs each frame until the state
 * clears underChangingPosition.
 */
using static Vertex;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionChangePosition : ActorAction
{
    private Actor _actor;
    /// <summary>
    /// Kept so Release removes exactly the modification Start added; it stays null when Start
    /// stopped early.
    /// </summary>
    private ActorModification _speedModification;

    public ActorActionChangePosition(ActorsResolver resolver, Actor actor) : base(resolver)
    {
        _actor = actor;
    }


    private void Handle_Update()
    {
        if (CheckTermination()) return;

        _actor.GetState().changingPositionTime -= Time.deltaTime;

        if (!_actor.GetState().underChangingPosition)
        {
            Finish();
        }

    }

    private bool CheckTermination()
    {
        // Speeds at or below 0.01 count as unable to move.
        if (!_actor.isAlive || !(_actor.GetState().conf.speed > 0.01f))
        {
            Terminate();
            return true;
        }
        return false;
    }

    protected override void Release()
    {
        if (actionState.Equals(ActionState.Started))
        {
            if (_actor.isAlive && _speedModification != null)
            {
                _actor.GetState().confMgr.RemoveModification(_speedModification);
            }
            _resolver.events.OnUpdate -= Handle_Update;
        }


        base.Release();
    }

    public override void Start()
    {
        base.Start();

        if (CheckTermination()) return;

        var st = _actor.GetState();

        DungeonPathfindingResolver pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

        var field = pfResolver.GetSmallFieldByRadius(st.obstacle.radius, false);

        var dynamicObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);

        PSContext.AddDynamic(field, dynamicObstacles, st.obstacle.radius);

        bool flag;
        var vxPath = PSContext.FindFreeAreaInCircleForPath(
               st.obstacle.position,
               _resolver.ctx.app.conf.combat.minRadiusForChangingPosition,
               _resolver.ctx.app.conf.combat.maxRadiusForChangingPosition,
               field,
               out flag);

        // Detaches the dynamic obstacles again so later searches on this field see only its own
        // data.
        field.dynamicField = null;

        if (!flag || vxPath == null || vxPath.Length == 0)
        {
            Terminate();
            return;
        }

        // Integer Range excludes the upper bound, so with 5 vertices the index is 0 to 4.
        int targetVxIdx = UnityEngine.Random.Range(0, vxPath.Length);

        Vector2 targetPosition = field.PositionByVertex(vxPath[targetVxIdx]);

        _actor.GetAutopilot().Move2D(targetPosition);

        st.confMgr.AddModification(_speedModification = new ActorModification(
            ActorProperty.SPEED,
            ActorOperator.PERCENT,
            _resolver.ctx.app.conf.combat.changingPositionSpeedModification));
        st.confMgr.CommitModifications();

        // The countdown starts from the resolver's time for reaching the target and is lowered by
        // frame time in Handle_Update.
        _actor.GetState().changingPositionTime = _resolver.IsPositionReachableForTheTime(
            _actor, targetPosition);

        _resolver.events.OnUpdate += Handle_Update;
    }
}

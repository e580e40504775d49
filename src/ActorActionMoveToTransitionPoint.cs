/*
 * Moves an actor to a transition point along a path computed once in Start on the field variant
 * chosen with the true flag. No dynamic obstacles are passed and the path is never rebuilt. The
 * per-frame handler steps the actor. Reaching the point finishes the action, clears
 * targetPositionActual and raises OnMoveFinished. A failed path or step terminates without marking
 * the target unreachable.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorActionMoveToTransitionPoint : ActorAction
{
    private Actor _actor;    
    private DungeonPathfindingResolver _pfResolver;
    /// <summary>
    /// Kept from RecalculatePath because every frame steps on this same field.
    /// </summary>
    private PSField _field;
    private LinkedList<Vertex.Vector> _path;    
    private bool firstUpdate = true;    
    
    public ActorActionMoveToTransitionPoint(ActorsResolver resolver, Actor actor): base (resolver)
    {
        _actor = actor;
    }

    private bool RecalculatePath()
    {
        Actor.State st = _actor.GetState();

        _field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, true);
        // The field's dynamic layer is cleared before searching, since this action never adds
        // other actors as obstacles.
        _field.dynamicField = null;

        bool accessible = PSContext.GetBestPath(out _path, _field, _actor.GetState().obstacle.position, _actor.GetState().targetPosition);
        if (!accessible)
        {
            Terminate();
            return false;
        }
        return true;
    }

    public override void Start ()
    {
        base.Start();

        if (CheckTermination())
            return;

        _pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

        if (!RecalculatePath())
            return;

        OnFinish += Handle_Finish;

        Actor.State st = _actor.GetState();
        int next = NextPos(st, null, _field);
        // Only a step that leaves the actor still moving (1) attaches the update handler. On 0 the
        // action has finished, and on -1 it has terminated.
        if (next != 1)
            return;

        _resolver.events.OnUpdate  += Handle_Update;                
        _actor.GetView().PlayAnimation(_resolver.MoveAnimationName(_actor, false));
    }

    private int NextPos(Actor.State st, List<ObstaclePS> dynamicObstacles, PSField field)
    {
        int next;
        Vector2 pos = PSContext.NextPosWithCorrection(Time.deltaTime, _path, _actor.GetState().obstacle.position, _actor.GetState().targetPosition, _actor.GetState().conf.speed, out next, field, st.obstacle.radius, dynamicObstacles);
        if (next == -1)
        {
            Terminate();
            return next;
        }
        if (firstUpdate)
        {
            _actor.GetView().LookAt2DPosition(pos);
            firstUpdate = false;
        }
        _actor.GetView().MoveTo(pos);
        if (next == 0)
        {
            Finish();
        }
        return next;
    }

    /// <summary>
    /// Unlike the other moves, isMoving is not checked, so only death stops this move early.
    /// </summary>
    private bool CheckTermination()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return true;
        }
        return false;
    }

    private void Handle_Update()
    {
        if (CheckTermination())
            return;

        Actor.State st = _actor.GetState();        
        NextPos(st, null, _field);
    }

    private void Handle_Finish(GameAction cmd)
    {
        if (this != cmd)
            return;

        ClearTargetPositionActual();
        LangUtils.InvokeEvent<Actor>(_resolver.events.OnMoveFinished, _actor);

        OnFinish -= Handle_Finish;
    }

    private void ClearTargetPositionActual()
    {
        if (_actor.isAlive)
        {
            _actor.GetState().targetPositionActual = false;
        }
    }

    protected override void Release()
    {
        _resolver.events.OnUpdate -= Handle_Update;

        base.Release();
    }

    public override string ToString()
    {
        return "MoveToTransitionPoint";
    }
}

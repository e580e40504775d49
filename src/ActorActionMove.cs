/*
 * Walks an actor along a pathfinding route to its state's targetPosition. Start computes the path
 * and may drop an out-of-range target. It takes one step and subscribes the per-frame and 100 ms
 * handlers only if movement continues. Each frame advances the actor. Every 100 ms the path is
 * rebuilt whenever the actor is farther than PSContext.error from the target. Arrival finishes the
 * action, clears targetPositionActual and raises OnMoveFinished. No path, or a failed step, sets
 * isTargetPositionUnreachable and terminates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActorActionMove : ActorAction
{
    private Actor _actor;    
    private DungeonPathfindingResolver _pfResolver;
    private LinkedList<Vertex.Vector> _path;
    private Vector2 _targetPosition;
    /// <summary>
    /// Set so the first step turns the view toward the direction of travel.
    /// </summary>
    private bool firstUpdate = true;

    public ActorActionMove(ActorsResolver resolver, Actor actor): base (resolver)
	{
	    _actor = actor;
	}

    private string _lastMoveAnimationName = string.Empty;

    private bool RecalculatePath()
    {
        Actor.State st = _actor.GetState();
      		
        PSField field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);
        
        List<ObstaclePS> dynamicObstacles, hardDynamicObstacles;
        _resolver.GetDynamicObstaclesForMoving(_actor, out dynamicObstacles, out hardDynamicObstacles);
        // Other actors are added to the field only for this search and removed again below.
        PSContext.AddDynamic(field, dynamicObstacles, hardDynamicObstacles, st.obstacle.radius);

        _targetPosition = st.targetPosition;
        Vertex.Vector tg = field.VertexByPosition(_targetPosition);
        // A blocked or weighted destination vertex is replaced by a free finish nearby. If there
        // is none, the destination becomes the actor's current position, which makes the move end
        // almost at once.
        if (field.IsWall(tg) || 0 < field.GetWeight(tg))
        {
            if (PSContext.TryGetFreeFinish(field, _actor.GetState().obstacle.position, st.targetPosition, out tg))
            {
                _targetPosition = field.PositionByVertex(tg);
            }
            else
            {
                _targetPosition = _actor.GetState().obstacle.position;
            }            
        }
        // The adjusted destination is written back so later distance checks and rebuilds use it.
        st.targetPosition = _targetPosition;
        
        bool accessible = PSContext.GetBestPath(out _path, field, _actor.GetState().obstacle.position, _targetPosition);
        
        PSContext.RemoveDynamicAndHardInfo(field);
        
        if (!accessible)
        {
            st.isTargetPositionUnreachable = true;
            Terminate();
            return false;
        }        
        return true;
    }

    public override void Start ()
	{
        base.Start();
        
        if(CheckTermination())
            return;

        _pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

        // RecalculatePath has already terminated the action if this fails.
        if (!RecalculatePath())
            return;        
        
        Actor.State st = _actor.GetState();

        if (!_actor.GetState().isTargetLost)
        {
            float dist = _resolver.Distance(_actor, st.targetPosition, st.target.GetState().obstacle.radius);

            if (dist > st.autoAttackDistance)
            {//if you clicked outside of target collider we don't want to attack target right after moving
                st.target = null;
            }
        }
        
        // Subscribed before the first step so an arrival on that step still runs Handle_Finish.
        OnFinish += Handle_Finish;

        PSField field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);
        List<ObstaclePS> dynamics = _resolver.GetDynamicObstaclesForMoving(_actor);
        // NextPos returns -1 when stuck (terminated), 0 on arrival (finished) and 1 while moving.
        // Update handlers are attached only for 1.
        int next = NextPos(st, dynamics, field);
        if (next != 1)
            return;

        _resolver.events.OnUpdate  += Handle_Update;
        _resolver.events.OnUpdate100Ms += Handle_Update100Ms;        
        _actor.GetView().PlayAnimation(_lastMoveAnimationName = _resolver.MoveAnimationName(_actor, false));
	}

    private int NextPos(Actor.State st, List<ObstaclePS> dynamicObstacles, PSField field)
    {
        int next;
        Vector2 pos = PSContext.NextPosWithCorrection(Time.deltaTime, _path, _actor.GetState().obstacle.position, _targetPosition, _actor.GetState().conf.speed, out next, field, st.obstacle.radius, dynamicObstacles);
        if (next == -1)
        {
            st.isTargetPositionUnreachable = true;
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

    private bool CheckTermination()
    {
        if (!_actor.isAlive)
        {
            ClearTargetPositionActual();
            Terminate();
            return true;
        }
        // Movement cancelled through state elsewhere ends this action by termination, which does
        // not clear targetPositionActual.
        if (!_actor.GetState().isMoving)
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
        List<ObstaclePS> dynamicObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);
        PSField field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);        
        NextPos(st, dynamicObstacles, field);

        String animName = _resolver.MoveAnimationName(_actor, false);
        if (_lastMoveAnimationName != animName)
        {
            _actor.GetView().PlayAnimation(_lastMoveAnimationName = animName);
        }
    }

    private void Handle_Update100Ms()
    {
        if (CheckTermination())
            return;

        // The position and path are checked against the state's targetPosition, which other code
        // may move after Start.
        if (_resolver.Distance(_actor, _actor.GetState().targetPosition, 0) > PSContext.error)
        {
            bool accessible = RecalculatePath();
            if (!accessible)
                return;
        }
    }

    private void Handle_Finish(GameAction cmd)
	{
	    // The finish event also receives other actions, so only this action's own finish is
	    // handled.
	    if (this != cmd)
	        return;
        
        ClearTargetPositionActual();

        LangUtils.InvokeEvent(_resolver.events.OnMoveFinished, _actor);
	    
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
        _resolver.events.OnUpdate  -= Handle_Update;
        _resolver.events.OnUpdate100Ms -= Handle_Update100Ms;

        base.Release();
    }    

    public override string ToString()
    {
        return "Move";
    }
}

/*
 * Moves an actor toward a rally point in its targetPosition, shifting that point off blocked
 * ground first. The move also succeeds as soon as the actor stands on a cell that is free once
 * other actors are counted. The path is rebuilt every 300 ms and each frame steps along it.
 * Monsters flagged breakMovingToRallyPoint finish on the first free cell found during a rebuild.
 * An unreachable point finishes if the actor is already free; otherwise it marks the target
 * unreachable and terminates.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorActionMoveToVisibleArea : ActorAction
{
    private Actor _actor;    
    private DungeonPathfindingResolver _pfResolver;
    private LinkedList<Vertex.Vector> _path;
    private Vector2 _targetPosition;
    /// <summary>
    /// Read from the monster reference in Start; non-monsters keep false.
    /// </summary>
    private bool _breakMovingToRallyPoint;    
    private bool firstUpdate = true;


    public ActorActionMoveToVisibleArea(ActorsResolver resolver, Actor actor): base (resolver)
	{
	    _actor = actor;
	}

    private Vector2 GetFreeRallyPoint(Vector2 rallyPoint)
    {
        Actor.State st = _actor.GetState();
        PSField field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, false);
        PSContext.AddDynamic(field, _resolver.GetDynamicObstaclesForMoving(_actor), st.obstacle.radius);

        // The rally point is searched for within radius 0–2 first, then 2–4. The wider result is
        // used whether or not it reports a free spot.
        if (field.IsWall(field.VertexByPosition(rallyPoint)))
        {
            bool isFree;
            Vector2 newRP = PSContext.FindNearestFreePositionInCircle(rallyPoint, 0, 2, st.obstacle.radius, field, out isFree);
            if (!isFree)
            {
                newRP = PSContext.FindNearestFreePositionInCircle(rallyPoint, 2, 4, st.obstacle.radius, field, out isFree);                
            }
            field.dynamicField = null;
            return newRP;
        }
        PSContext.RemoveDynamicAndHardInfo(field);
        return rallyPoint;
    }

    /// <summary>
    /// Returns true only when the actor is still blocked and terminate is false, meaning keep
    /// moving. Otherwise it has either finished (free cell) or terminated (terminate true), and
    /// returns false.
    /// </summary>
    private bool CheckFreeArea(Actor.State st, bool terminate)
    {
        PSField field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, false);
        List<ObstaclePS> foreignObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);
        PSContext.AddDynamic(field, foreignObstacles, st.obstacle.radius);
        bool inside = !field.IsWall(field.VertexByPosition(_actor.GetState().obstacle.position));
        PSContext.RemoveDynamicAndHardInfo(field);
        if (inside)
        {
            Finish();
            return false;
        }
        if (terminate)
        {
            st.isTargetPositionUnreachable = true;
            Terminate();
            return false;
        }
        return true;
    }

    private bool RecalculatePath()
    {
        Actor.State st = _actor.GetState();
        
        // The rally point is adjusted on every rebuild because other actors move.
        _targetPosition = GetFreeRallyPoint(st.targetPosition);

        PSField field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, true);
        List<ObstaclePS> dynamicObstacles, hardDynamicObstacles;
        _resolver.GetDynamicObstaclesForMoving(_actor, out dynamicObstacles, out hardDynamicObstacles);
        PSContext.AddDynamic(field, dynamicObstacles, hardDynamicObstacles, st.obstacle.radius);

        bool accessible = PSContext.GetBestPath(out _path, field, _actor.GetState().obstacle.position, _targetPosition);
        
        PSContext.RemoveDynamicAndHardInfo(field);
        
        // With no path, being on free ground counts as arrival and anything else ends in failure.
        // With a path and the break flag, free ground ends the move early.
        if (!accessible || _breakMovingToRallyPoint)
        {            
            if (!CheckFreeArea(st, !accessible))
            {                
                return false;
            }
        }
        return true;
    }

    public override void Start ()
    {
        base.Start();
        
        // Subscribed before the alive check, so Handle_Finish is attached even on an early exit.
        OnFinish += Handle_Finish;

        if (CheckTermination())
            return;

        _pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();
        
        Actor.State st = _actor.GetState();
        _breakMovingToRallyPoint = st.reference is ClassMonsterRef ? (st.reference as ClassMonsterRef).breakMovingToRallyPoint : false;

        if (!RecalculatePath())
            return;                                
        
        PSField field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, true);
        List<ObstaclePS> dynamicObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);
        int next = NextPos(st, dynamicObstacles, field);
        if (next != 1)
            return;

        _resolver.events.OnUpdate  += Handle_Update;
        _resolver.events.OnUpdate300Ms += Handle_Update300Ms;
        _actor.GetView().PlayAnimation(_resolver.MoveAnimationName(_actor, true));
	}

    private int NextPos(Actor.State st, List<ObstaclePS> dynamicObstacles, PSField field)
    {
        int next;
        Vector2 pos = PSContext.NextPosWithCorrection(Time.deltaTime, _path, _actor.GetState().obstacle.position, _targetPosition, _actor.GetState().conf.speed, out next, field, st.obstacle.radius, dynamicObstacles);
        // CheckFreeArea with true always returns false, so a stuck step returns here after
        // finishing or terminating.
        if (next == -1 && !CheckFreeArea(st, true))
        {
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
        PSField field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, true);
        NextPos(st, dynamicObstacles, field);
    }

    /// <summary>
    /// Rebuilds run on every 300 ms tick without a distance test, unlike ActorActionMove.
    /// </summary>
    private void Handle_Update300Ms()
    {
        if (CheckTermination())
            return;
        
        bool accessible = RecalculatePath();
        if (!accessible)
            return;

    }

    private void Handle_Finish(GameAction cmd)
    {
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
        _resolver.events.OnUpdate300Ms -= Handle_Update300Ms;

        base.Release();
    }    

    public override string ToString()
    {
        return "MoveToVisibleArea";
    }
}

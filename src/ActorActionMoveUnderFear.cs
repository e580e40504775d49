using static Vertex;
using System;
using System.Collections.Generic;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;


public class ActorActionMoveUnderFear : ActorAction
{

    private Actor _actor;
    private DungeonPathfindingResolver _pfResolver;
    private LinkedList<Vector> _path;

    private Vector2 _nextPosition;

    private bool firstUpdate = true;

    public ActorActionMoveUnderFear(ActorsResolver resolver, Actor actor) : base(resolver)
    {
        _actor = actor;
    }


    public override void Start()
    {
        base.Start();
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }
        bool flag;

        var st = _actor.GetState();

        if ( st.conf.speed.Equals(0))
        {
            Terminate();
            return;
        }
        _pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();
        

        var field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);

        var dynamicObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);

        PSContext.AddDynamic(field, dynamicObstacles, st.obstacle.radius);

        _nextPosition = PSContext.FindRandomFreePositionInCircleForPath(
           st.obstacle.position,
           _resolver.ctx.app.conf.combat.minRadiusForFear, _resolver.ctx.app.conf.combat.maxRadiusForFear,
           field,
           out flag);

        if (!flag)
        {
            PSContext.RemoveDynamicAndHardInfo(field);
            Terminate();
            return;
        }

        flag = PSContext.GetBestPath( out _path, field, _actor.GetState().obstacle.position, _nextPosition);

        PSContext.RemoveDynamicAndHardInfo(field);
        if (!flag)
        {
            Terminate();
            return;
        }
       
        if (1 != NextPos(st, dynamicObstacles, field)) return;

        _resolver.events.OnUpdate += Handle_Update;
        _actor.GetView().PlayAnimation(_resolver.MoveAnimationName(_actor, true));
    }

    private int NextPos(Actor.State st, List<ObstaclePS> dynamicObstacles, PSField field)
    {
        int arrivedToFinish;
        var nextPos = PSContext.NextPosWithCorrection(Time.deltaTime,
                                                      _path,
                                                      _actor.GetState().obstacle.position,
                                                      _nextPosition,
                                                      _actor.GetState().conf.speed,
                                                      out arrivedToFinish,
                                                      field,
                                                      st.obstacle.radius,
                                                      dynamicObstacles);

        if (firstUpdate)
        {
            _actor.GetView().LookAt2DPosition(nextPos);
            firstUpdate = false;
        }

        if (-1 == arrivedToFinish)
        {
            Terminate();
            return arrivedToFinish;
        }

        _actor.GetView().MoveTo(nextPos);

        if (0 == arrivedToFinish)
        {
            Finish();
        }
        return arrivedToFinish;
    }

    private void Handle_Update()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        Actor.State st = _actor.GetState();

        if (st.conf.speed.Equals(0))
        {
            Terminate();
            return;
        }

        var dynamicObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);

        var field = _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);

        NextPos(st, dynamicObstacles, field);
    }
    protected override void Release()
    {
        _resolver.events.OnUpdate -= Handle_Update;
        base.Release();
    }
}

using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionStunSpawn : ActorActionDelay
{

    private ActorStunProfile _profile;
    private Actor _actor;

    public ActorActionStunSpawn(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver, 0)
    {
        _actor = actor;
        _profile = profile;
        time = _actor.GetView().GetAnimationTime(_profile.animProfile.animationName);
    }


    override public void Start()
    {
        if (!_actor.isAlive)
        {
            Finish();
            return;
        }
        
        DungeonPathfindingResolver pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();
        bool flag;

        Actor.State actorSt = _actor.GetState();

        actorSt.target = _resolver.CheckAggroList(_actor);

        if (actorSt.target == null)
        {
            DebugUtils.Log("DungeonResolver: target == null - 6 ");
        }
        
        var pos = pfResolver.FindNearestPositionForTeleport(
                      _actor,
                      out flag,
                      _actor.GetState().approachProfile.attackDistance);

        if (flag)
        {
            _actor.GetView().MoveTo(pos);

            _actor.GetView().LookAt2DPosition(_actor.GetState().target.GetState().obstacle.position);
        }

        _actor.GetView().HideUnderGround(false);

        _actor.GetView().StopAnimation();
        _actor.GetView().PlayAnimation(_profile.animProfile.animationName);

        base.Start();
    }

    override protected void Handle_Update()
    {
        if (!_actor.isAlive) {
            Finish();
        }
        
        base.Handle_Update();
    }

    override protected void Release()
    {
        if (actionState.Equals(ActionState.Started))
        {
            if (_actor.isAlive) { 
                _actor.GetView().ForceHealthBar(HealthBar.ForcingMode.DONT_FORCE);
            }
            _resolver.events.OnUpdate -= Handle_Update;
        }
    }
}

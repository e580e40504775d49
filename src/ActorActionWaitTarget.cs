using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionWaitTarget : ActorAction
{
    private Actor _actor;
    private Actor _target;

    public ActorActionWaitTarget(ActorsResolver resolver, Actor actor) : base(resolver)
    {
        _actor = actor;
    }

    override public void Start()
    {
        base.Start();

        if (!_actor.isAlive || _actor.GetState().isTargetLost || 0 < _actor.GetState().conf.speed)
        {
            Terminate();
            return;
        }
        _target = _actor.GetState().target;

        LangUtils.InvokeEvent(_resolver.events.OnAttackStarted, _actor, _target);

        if (_resolver.IsTargetReachable(_actor, _target, _actor.GetState().approachProfile))
        {
            Finish();
            return;
        }

        _resolver.events.OnUpdate += OnUpdate;
        _actor.GetView().PlayAnimation(_resolver.IdleAnimationName(_actor, false));
    }


    private void OnUpdate()
    {
        if (!_actor.isAlive || _actor.GetState().IsTargetLost(_target) || 0 < _actor.GetState().conf.speed)
        {
            Terminate();
            return;
        }
        if (_resolver.IsTargetReachable(_actor, _target, _actor.GetState().approachProfile))
        {
            Finish();
            return;
        }
    }

    protected override void Release()
    {
        _resolver.events.OnUpdate -= OnUpdate;
    }

    public override string ToString()
    {
        return "WaitTarget";
    }
}

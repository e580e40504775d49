using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionWaitTargetAndTime : ActorActionDelay
{
    private Actor _actor;
    private Actor _target;


    public ActorActionWaitTargetAndTime(ActorsResolver resolver, Actor actor) :
        base(resolver, UnityEngine.Random.Range(0.2f, 0.3f))
    {
        _actor = actor;
    }

    override public void Start()
    {
        base.Start();


        if (!_actor.isAlive || _actor.GetState().isTargetLost)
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
        string idleName = _resolver.IdleAnimationName(_actor, false);
        if (!_actor.GetView().go.animation.IsPlaying(idleName))
        {
            _actor.GetView().PlayAnimation(idleName);
        }
    }

    override protected void Handle_Update()
    {
        if (!_actor.isAlive || _actor.GetState().IsTargetLost(_target))
        {
            Terminate();
            return;
        }
        if (_resolver.IsTargetReachable(_actor, _target, _actor.GetState().approachProfile))
        {
            Finish();
            return;
        }

        base.Handle_Update();
    }

    public override string ToString()
    {
        return "WaitTargetAndTime";
    }
}

using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionWaitTime : ActorActionDelay
{
    private Actor _actor;
    
    public ActorActionWaitTime(ActorsResolver resolver, Actor actor) :
        base(resolver, UnityEngine.Random.Range(0.1f, 0.3f))
    {
        _actor = actor;
    }

    override public void Start()
    {
        base.Start();

        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        string idleName = _resolver.IdleAnimationName(_actor, false);
        if (!_actor.GetView().go.animation.IsPlaying(idleName))
        {
            _actor.GetView().PlayAnimation(idleName);
        }
    }

    public override string ToString()
    {
        return "WaitTime";

    }
}

using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionSetAnimationTime : ActorAction
{
    Actor _actor;

    string _animatioName;

    float _time;


    public ActorActionSetAnimationTime(ActorsResolver resolver, Actor actor, string animatioName, float time) : base(resolver)
    {
        _actor = actor;
        _animatioName = animatioName;
        _time = time;
    }

    override public void Start()
    {
        base.Start();

        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        AnimationState animationState = _actor.GetView().go.animation[_animatioName];
        animationState.speed = animationState.length / _time;

        Finish();
    }
}

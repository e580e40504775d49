using static Vertex;
using System;
using System.Linq;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

/// <summary>
/// Plays animation from the time the action is started and 
/// until the specified delay time expires.
/// </summary>
public class ActorActionPlayAnimation : ActorActionDelay
{
    Actor _actor;

    string _animatioName;

    public ActorActionPlayAnimation(ActorsResolver resolver, Actor actor, string animatioName, float delay) : base(resolver, delay)
    {
        _actor = actor;
        _animatioName = animatioName;
    }

    override public void Start()
    {
        base.Start();

        if (_actor.isAlive)
        {
           
            Actor.View view = _actor.GetView();
            view.StopAnimation();
            view.PlayAnimation(_animatioName);
        }
    }
}

using static Vertex;
using System;
using System.Linq;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

/// <summary>
/// Plays animation from the moment the action is started until
/// the animation is completely over.
/// </summary>
public class ActorActionPlayAnimationEntirely : ActorAction
{
    IActorHandler _actorHandler;
    Actor _actor;
    string _animatioName;
    bool _checkAliveFlag = true;

    public ActorActionPlayAnimationEntirely(ActorsResolver resolver, IActorHandler actorHandler, string animatioName) : base(resolver)
    {
        _actorHandler = actorHandler;
        _animatioName = animatioName;    
    }

    public ActorActionPlayAnimationEntirely(ActorsResolver resolver, IActorHandler actorHandler, string animatioName, bool checkAliveFlag) : base(resolver)
    {
        _actorHandler = actorHandler;
        _animatioName = animatioName;
        _checkAliveFlag = checkAliveFlag;
    }

    override public void Start()
    {
        _actor = _actorHandler.GetActor();
        
        base.Start();


        if (_checkAliveFlag && !_actor.isAlive)
        {
            Terminate();
            return;
        }

        _actor.GetView().PlayAnimation(_animatioName);

        _resolver.events.OnUpdate += Handle_Update;

    }

    void Handle_Update()
    {
        if (_checkAliveFlag && !_actor.isAlive)
        {
            Terminate();
            return;
        }
        if (!_actor.GetView().IsAnimationPlaying(_animatioName))
        {
            Finish();
        }

    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
        {
            _resolver.events.OnUpdate -= Handle_Update;
        }
    }
}

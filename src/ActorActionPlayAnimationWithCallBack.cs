using static Vertex;
using System;
using System.Linq;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

/// <summary>
/// Plays animation from the time the action is started until
/// the specified delay time expires.
/// </summary>
public class ActorActionPlayAnimationWithCallBack : ActorActionDelay
{
    Actor _actor;

    string _animatioName;

    Action<int> _callback;
    ApplyAnimationEventHandler _eventHandler;

    int _counter;
    int _amountCallback;

    public ActorActionPlayAnimationWithCallBack(ActorsResolver resolver, Actor actor, string animatioName, float delay, Action<int> callback, int amountCallback) 
        : base(resolver, delay)
    {
        _actor = actor;
        _animatioName = animatioName;
        _callback = callback;
        _counter = 0;
        _amountCallback = amountCallback;
    }

    private void Handle_AnimationEvent(AnimationEventHandler.EventParameters eventParams)
    {
        if (_counter < _amountCallback && eventParams.IsNecessaryApplyEvent(_animatioName))
        {
            LangUtils.InvokeEvent(_callback, _counter);
            _counter++;

            if (_counter == _amountCallback)
            {
                _eventHandler.OnApplyAnimation -= Handle_AnimationEvent;
            }
        }           
    }

    override public void Start()
    {
        base.Start();

        if (_actor.isAlive)
        {
            Actor.View view = _actor.GetView();
            _eventHandler = view.go.GetComponent<ApplyAnimationEventHandler>();

            _eventHandler.OnApplyAnimation += Handle_AnimationEvent;

            view.StopAnimation();
            view.PlayAnimation(_animatioName);
        }
        else
        {
            Terminate();
        }
    }

    protected override void Release()
    {
        if (null != _eventHandler && actionState == ActionState.Started)
        {
            _eventHandler.OnApplyAnimation -= Handle_AnimationEvent;
        }
        base.Release();
    }
}

/*
 * Keeps a living actor idle indefinitely. It refreshes the idle animation every frame, counts down
 * the auto-attack cooldown, raising OnActorAutoAtack each time it runs out, and every 300 ms may
 * play a random idle. Start subscribes both update handlers and Release removes them. The action
 * ends itself only by terminating when the actor is dead.
 */
using System;
using UnityEngine;

public class ActorActionIdle : ActorAction
{  
    private Actor _actor;
    private float _autoAttackTimeRest;

    public ActorActionIdle(ActorsResolver resolver, Actor actor) : base (resolver)
	{
	    _actor = actor;
	}

    /// <summary>
    /// Holds the name last played so a change of idle animation can be detected.
    /// </summary>
    private string _lastIdleAnimationName = string.Empty;

    public override void Start ()
	{        
        if(!ValidateActorState())
            return;
		
        // If the actor is dead, Start returns before subscribing, so Release has nothing to
        // remove.
        _actor.GetView().PlayAnimation(_lastIdleAnimationName = _resolver.IdleAnimationName(_actor, false), false);
        _resolver.events.OnUpdate  += Handle_Update;
        _resolver.events.OnUpdate300Ms += Handle_Update300Ms;
            
        _actor.GetState().underControl = false;

        _autoAttackTimeRest = _actor.GetState().autoAttackCooldownSec;
        
		base.Start();
	}

    protected override void Release()
    {
        _resolver.events.OnUpdate -= Handle_Update;
        _resolver.events.OnUpdate300Ms -= Handle_Update300Ms;
        
        base.Release();
    }

    private bool ValidateActorState()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return false;
        }
        return true;
    }

    protected void Handle_Update()
    {
        if(!ValidateActorState())
            return;
		
		String animName = _resolver.IdleAnimationName(_actor, false);
		
		// The idle animation is replayed when the clip has stopped, which also restores idle after
		// a random clip, or when the resolver now picks another idle.
		if (!_actor.GetView().go.animation.isPlaying || _lastIdleAnimationName != animName)
        {
            _actor.GetView().PlayAnimation(_lastIdleAnimationName = animName);
        }

        _autoAttackTimeRest -= Time.deltaTime;
        // The timer resets to the full cooldown rather than carrying the overshoot. With a 1.5 s
        // cooldown the event fires about every 1.5 s, and each time the leftover frame time is
        // dropped.
        if (_autoAttackTimeRest <= 0)
        {
            LangUtils.InvokeEvent(_resolver.events.OnActorAutoAtack, _actor);

            _autoAttackTimeRest = _actor.GetState().autoAttackCooldownSec;
        }
    }

    private void Handle_Update300Ms()
    {
        if (!ValidateActorState())
            return;

        // There is a 3% chance per 300 ms tick, and only while the regular idle clip is playing,
        // so a random clip is never interrupted by another.
        if (_actor.GetState().playRandomAnimation && RandomUtils.RaffleOff(0.03f) && _actor.GetView().IsAnimationPlaying(_lastIdleAnimationName))
        {
            _actor.GetView().PlayAnimation(_resolver.IdleRandomAnimationName(_actor));
        }
    }
    
    public override string ToString()
    {
        return "Idle";
    }
}

/*
 * Runs one stun as a sequence: a type-specific child action, then the OnStunFinished event. SPAWN,
 * RESURRECT, KNOCKUP and SLEEP use their own actions. Every other type is placed in an
 * ActorActionWaitFirst with a delay of the animation profile's time, plus a STUN or FEAR child for
 * those two types. While it runs, ability casting is always blocked.
 */
using System;

public class ActorActionStun: ActorActionSequence, IActorCastBlock 
{

    private ActorStunProfile _profile;
    private Actor _actor;

    public ActorActionStun(ActorsResolver resolver, ActorStunProfile profile, Actor actor): base(resolver)
	{        
        // The profile is copied, so the children and the finish event share this instance.
        _profile = new ActorStunProfile(profile);
        _actor = actor;        
	}

    public bool blockAbilityCast
    {
        get
        {
            return true;
        }
    }
    
    public override void Start()
    {

        // For a dead actor the action finishes without queuing anything, so OnStunFinished is not
        // raised.
        if (!_actor.isAlive)
        {
            Finish();
            return;
        }                
        if (_profile.type == ActorStunProfile.Type.SPAWN)
        {                                                
            cmds.Add(new ActorActionStunSpawn(_resolver, _profile, _actor));            
        }
        else if (_profile.type == ActorStunProfile.Type.RESURRECT)
        {
            cmds.Add(new ActorActionStunResurrect(_resolver, _profile, _actor));
        }
        else if (_profile.type == ActorStunProfile.Type.KNOCKUP)
        {
            cmds.Add(new ActorActionStunKnockUp(_resolver, _profile, _actor));
        }
        else if (_profile.type == ActorStunProfile.Type.SLEEP)
        {
            cmds.Add(new ActorActionStunSleep(_resolver, _profile, _actor));
        }
        else
        {
            // Types other than STUN and FEAR fall through here with only the delay in the group.
            ActorActionWaitFirst wf = new ActorActionWaitFirst(_resolver);
            wf.Add(new ActorActionDelay(_resolver, _profile.animProfile.time));
            if (_profile.type == ActorStunProfile.Type.STUN)
            {
                wf.Add(new ActorActionStunStun(_resolver, _profile, _actor));
            }
            else if (_profile.type == ActorStunProfile.Type.FEAR)
            {
                wf.Add(new ActorActionStunFear(_resolver, _profile, _actor));
            }

            cmds.Add(wf);
        }

        cmds.Add(new ActionCall(() => {
            LangUtils.InvokeEvent(_resolver.events.OnStunFinished, _actor, _profile);
        }));

		base.Start ();
	}

    public override string ToString()
    {
        return "Stun";
    }
}

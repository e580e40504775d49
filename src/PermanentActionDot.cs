/*
 * Serves as a periodic delegate that applies a damage-over-time hit to its actor on each tick,
 * using the attacker's profile and the attacker's healer state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PermanentActionDot : PermanentActionDelegate, IInfluence, IInfluenceSatelite
{
    private ActorDotProfile _profile;
    private Actor _attacker;
    public PermanentActionDot(Actor attacker, ActorDotProfile profile)
    {
        _attacker = attacker;
        _profile = profile;
    }

    public Actor actor { get; set; }

    public Actor attacker { get; set; }

    public void Do(ActorsResolver resolver)
    {
        // Uses the attacker given to the constructor, not the attacker property.
        resolver.HitOneTargetByDot(_attacker.GetState().healer, actor, _attacker, _profile);
    }

    public virtual bool IsStackable
    {
        get
        {
            return false;
        }
    }

    public virtual void Stack()
    {}

    public virtual bool IsTheSame(IInfluence influence)
    {
        PermanentActionDot affect = influence as PermanentActionDot;
        if (affect != null)
        {
            // Only the profile instance is compared; the attacker is not.
            return _profile == affect._profile;
        }
        return false;
    }

    public virtual IInfluence MakeTheSame()
    {
        return new PermanentActionDot(_attacker, _profile);
    }
}

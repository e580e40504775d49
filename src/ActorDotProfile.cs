/*
 * Holds periodic-damage settings, with NaN and -1 meaning "not set". The copy constructor takes
 * the source's set values and passes its reference members to LangUtils.Override.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile for periodic damage 
/// </summary>
public class ActorDotProfile
{
    public float period = float.NaN;
    public float duration = float.NaN;
    public int withEffect = -1;
    public List<ActorModification> forAttack;
    public ActorDamageProfile damageProfile;
    public ActorTimeEffect effect;

    public ActorDotProfile(ActorDotProfile other)
    {
        LangUtils.Override(ref forAttack, other.forAttack);
        LangUtils.Override(ref damageProfile, other.damageProfile);
        LangUtils.Override(ref effect, other.effect);
        if (!float.IsNaN(other.period))
        {
            period = other.period;
        }
        if (!float.IsNaN(other.duration))
        {
            duration = other.duration;
        }
        // Here only exactly -1 is treated as unset.
        if (-1 != other.withEffect)
        {
            withEffect = other.withEffect;
        }
    }
    public ActorDotProfile()
    {
    }
}

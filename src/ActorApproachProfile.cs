/*
 * Pooled profile of how an actor closes in on its aggro target, with UNDEF, -1, NaN and null
 * meaning "not set". Create resets the profile and then merges args[0] through Override, and
 * Destroy resets it. Override copies only the set values of another profile and returns this for
 * chaining.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile of approaching to aggro target
/// </summary>
public class ActorApproachProfile: ICachedObject
{

    public enum Type
    {
        NORMAL,
        CHARGE,
        TELEPORT,
        JUMP,
        UNDEF
    }

    public Type type = Type.UNDEF;
    public List<ActorModification> forApproach;
    public int blockAbilityCast = -1;
    public float attackDistance = float.NaN;
    public string[] animations;
    public int jumpSize = -1;
    public ActorChangeTargetProfile changeTargetProfile;
    public bool isCharge
    {
        get { return Type.CHARGE == type; }
    }

    /// <summary>
    /// Any attack distance above 1000 counts as always in reach. NaN compares false, so an unset
    /// distance does not.
    /// </summary>
    public bool targetAlwaysReached
    {
        get
        {
            return attackDistance > 1000f;
        }
    }

    public ActorApproachProfile(ActorApproachProfile other)
    {
        Override(other);
    }
    public ActorApproachProfile() { Clear(); }
    public void Create(params object[] args)
    {
        Clear();
        if (0 < args.Length)
        {
            Override((ActorApproachProfile)args[0]);
        }
    }

    private void Clear()
    {
        forApproach = null;
        type = Type.UNDEF;
        blockAbilityCast = -1;
        attackDistance = float.NaN;
        animations = null;
        jumpSize = -1;
        changeTargetProfile = null;
    }

    public void Destroy()
    {
        Clear();
    }   

    public ActorApproachProfile Override(ActorApproachProfile other)
    {
        if (other.type != Type.UNDEF)
        {
            type = other.type;
        }

        LangUtils.Override(ref forApproach, other.forApproach);
        LangUtils.Override(ref changeTargetProfile, other.changeTargetProfile);
        LangUtils.Override(ref animations, other.animations);

        // Any negative value, not just -1, is treated as unset for these two integers.
        if (0 <= other.blockAbilityCast)
        {
            blockAbilityCast = other.blockAbilityCast;
        }
        if (0 <= other.jumpSize)
        {
            jumpSize = other.jumpSize;
        }
        if (!float.IsNaN(other.attackDistance))
        {
            attackDistance = other.attackDistance;
        }
        return this;
    }
}

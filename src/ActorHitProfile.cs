/*
 * Combines per-attack flags with main-hand and off-hand one-hand profiles, and is pooled through
 * Create and Destroy. Its hand setters merge into the profiles it already holds, getting one
 * through ActorHitOneHandProfile.Override when absent. It therefore owns those objects, and Clear
 * returns them to ObjectCache.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile of effect of actor's attack for target
/// </summary>
public class ActorHitProfile: ICachedObject
{
    public List<ActorModification> forAttack;
    private ActorHitOneHandProfile _mainHand;
    private ActorHitOneHandProfile _offHand;
    public int alwaysCrit = -1;
    public int blockAbilityCast = -1;
    public int alwaysHit = -1;
    public bool crit;
    public bool miss;
    public bool slow;
    public bool isOffHand;
    public float timeByFireRate;

    public ActorHitOneHandProfile mainHand
    {
        get { return _mainHand; }
        // A null value is ignored rather than clearing the hand.
        set { if (value != null) _mainHand = ActorHitOneHandProfile.Override(_mainHand, value); }
    }

    public ActorHitOneHandProfile offHand
    {
        get { return _offHand; }
        set { if (value != null) _offHand = ActorHitOneHandProfile.Override(_offHand, value); }
    }
    /// <summary>
    /// Skips Clear, so the hand profiles start null and are obtained fresh through the setters.
    /// </summary>
    public ActorHitProfile(ActorHitProfile other)
    {
        Override(other);
    }
    public ActorHitProfile() { Clear(); }
    public void Create(params object[] args)
    {
        Clear();
        if (0 < args.Length)
        {
            Override((ActorHitProfile)args[0]);
        }
    }

    private void Clear()
    {
        forAttack = null;
        if (_mainHand != null)
        {
            ObjectCache.Delete(_mainHand);
        }
        _mainHand = null;
        if (_offHand != null)
        {
            ObjectCache.Delete(_offHand);
        }
        _offHand = null;
        alwaysCrit = -1;
        blockAbilityCast = -1;
        alwaysHit = -1;
        crit = false;
        miss = false;
        isOffHand = false;
        slow = false;
        timeByFireRate = 1f;
    }

    public void Destroy()
    {
        Clear();
    }

    public ActorHitProfile Override(ActorHitProfile other)
    {
        LangUtils.Override(ref forAttack, other.forAttack);
        offHand = other.offHand;
        mainHand = other.mainHand;
        if (0 <= other.alwaysCrit)
        {
            alwaysCrit = other.alwaysCrit;
        }
        if (0 <= other.blockAbilityCast)
        {
            blockAbilityCast = other.blockAbilityCast;
        }
        if (0 <= other.alwaysHit)
        {
            alwaysHit = other.alwaysHit;
        }
        // Unlike the sentinel-checked integers above, these flags and timeByFireRate are always
        // copied from other.
        crit = other.crit;
        miss = other.miss;
        slow = other.slow;
        isOffHand = other.isOffHand;
        timeByFireRate = other.timeByFireRate;
        return this;
    }

    public bool useOffHand
    {
        get
        {
            var emptyOffHand = (null == offHand || 1 == offHand.empty);
            // The off hand is used only when it exists, its empty flag is not 1, and it has the
            // animation for the current outcome: critAnimProfile on a crit, animProfile otherwise.
            return !emptyOffHand && (!crit && null != offHand.animProfile || crit && null != offHand.critAnimProfile);
        }
    }

    public ActorHitOneHandProfile currentOneHandProfile
    {
        get { return isOffHand ? offHand : mainHand; }
    }
}

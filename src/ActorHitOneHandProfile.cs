/*
 * Describes what one hand's hit does to its target, as a pooled object using null, -1, UNDEF and
 * empty strings for "not set". Override merges another profile into this one. Reference members go
 * through LangUtils.Override, animation and projectile profiles are rebuilt from the current and
 * incoming values, and scalars are taken only when set. Create and the copy constructor reset
 * first and then merge. The static Override merges into an existing profile or obtains a new one
 * from ObjectCache.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile of effect of actor's attack for target
/// </summary>
public class ActorHitOneHandProfile : ICachedObject
{
    public ActorStunProfile stunProfile;
    public ActorKnockBackProfile knockBack;
    public ActorTurnToEvilProfile turnToEvil;
    public ActorDotProfile dot;
    public ActorShakeProfile shake;
    public ActorFormProfile form;
    public List<IInfluenceSatelite> satelitesForTarget;
    public List<IInfluenceSatelite> satelitesForCaster;
    public int defaultAnimationTime = -1;
    public int makeDamage = -1;
    public string applySoundId = string.Empty;
    public string hitSoundId = string.Empty;
    public string attackSoundId = string.Empty;
    public ActorAnimationProfile animProfile;
    public ActorAnimationProfile critAnimProfile;
    public int empty = -1;
    public DamageType mainDamageType = DamageType.UNDEF;
    /// <summary>
    /// Falls back to ARMOR only while no main damage type is set; once one is set there is no
    /// second type.
    /// </summary>
    public DamageType secondDamageType
    {
        get
        {
            return (DamageType.UNDEF == mainDamageType) ? DamageType.ARMOR : DamageType.UNDEF;
        }
    }
    public ActorProjectileProfile projectile;
    public ActorAOEProfile aoe;

    public ActorHitOneHandProfile(ActorHitOneHandProfile other)
    {
        Clear();
        Override(other);
    }
    public ActorHitOneHandProfile() { Clear(); }
    public ActorHitOneHandProfile Override(ActorHitOneHandProfile other)
    {
        LangUtils.Override(ref stunProfile, other.stunProfile);
        LangUtils.Override(ref knockBack, other.knockBack);
        LangUtils.Override(ref turnToEvil, other.turnToEvil);
        LangUtils.Override(ref satelitesForTarget, other.satelitesForTarget);
        LangUtils.Override(ref satelitesForCaster, other.satelitesForCaster);
        LangUtils.Override(ref form, other.form);
        LangUtils.Override(ref dot, other.dot);
        LangUtils.Override(ref shake, other.shake);
        LangUtils.Override(ref aoe, other.aoe);

        // The merge constructor uses the current profile as origin, so unset parts of the incoming
        // animation keep the old values; a new object replaces the old one each time.
        if (other.animProfile != null)
        {
            animProfile = new ActorAnimationProfile(animProfile, other.animProfile);
        }

        if (other.projectile != null)
        {
            projectile = new ActorProjectileProfile(projectile, other.projectile);
        }

        if (other.critAnimProfile != null)
        {
            critAnimProfile = new ActorAnimationProfile(critAnimProfile, other.critAnimProfile);
        }

        if (other.mainDamageType != DamageType.UNDEF)
        {
            mainDamageType = other.mainDamageType;
        }
        // Integers here count as set when zero or more, and strings when not empty.
        if (0 <= other.defaultAnimationTime)
        {
            defaultAnimationTime = other.defaultAnimationTime;
        }
        if (0 <= other.makeDamage)
        {
            makeDamage = other.makeDamage;
        }
        if (0 < other.hitSoundId.Length)
        {
            hitSoundId = other.hitSoundId;
        }
        if (0 < other.attackSoundId.Length)
        {
            attackSoundId = other.attackSoundId;
        }
        if (0 < other.applySoundId.Length)
        {
            applySoundId = other.applySoundId;
        }
        // ActorHitProfile.useOffHand reads this, where 1 marks an empty off hand.
        if (0 <= other.empty)
        {
            empty = other.empty;
        }
        return this;
    }
    public void Create(params object[] args)
    {
        Clear();
        if (0 < args.Length)
        {
            Override((ActorHitOneHandProfile)args[0]);
        }
    }

    private void Clear()
    {
        stunProfile = null;
        knockBack = null;
        turnToEvil = null;
        dot = null;
        shake = null;
        form = null;
        satelitesForTarget = null;
        satelitesForCaster = null;
        animProfile = null;
        critAnimProfile = null;
        projectile = null;
        aoe = null;
        defaultAnimationTime = -1;
        makeDamage = -1;
        hitSoundId = string.Empty;
        attackSoundId = string.Empty;
        applySoundId = string.Empty;
        empty = -1;
        mainDamageType = DamageType.UNDEF;
    }

    public void Destroy()
    {
        Clear();
    }

    /// <summary>
    /// True when a projectile exists and is not both empty and without effect.
    /// </summary>
    public bool useProjectile
    {
        get
        {
            return projectile != null && !(projectile.isEmpty && projectile.isEffectEmpty);
        }
    }

    /// <summary>
    /// Either way the result holds other's set values. The caller keeps the returned object, which
    /// is origin itself when one was given.
    /// </summary>
    public static ActorHitOneHandProfile Override(ActorHitOneHandProfile origin, ActorHitOneHandProfile other)
    {
        if (origin != null)
        {
            return origin.Override(other);
        }
        return ObjectCache.New<ActorHitOneHandProfile>(other);
    }
}

/*
 * Describes an area-of-effect and its satellites as a set of optional settings. NaN floats, -1
 * integers, UNDEF enums and empty strings mean "not set". The copy constructor builds a new
 * profile from another one: it takes plain values only when the source has them set, and hands
 * each reference-typed member to LangUtils.Override. A fresh instance starts with the same
 * sentinels, so values unset in the source stay unset in the copy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile for aoe and satellites
/// </summary>
public class ActorAOEProfile
{
    /// <summary>
    /// Empty means no sound; the copy constructor takes the source's id only when its length is
    /// above zero.
    /// </summary>
    public string soundId = string.Empty;
    /// <summary>
    /// NaN marks delay, effectDelay, duration and period as unset, so zero stays a real value.
    /// </summary>
    public float delay = float.NaN;
    public float effectDelay = float.NaN;
    public float duration = float.NaN;
    public float period = float.NaN;
    /// <summary>
    /// The integer settings from here to centerNumber use -1 as "not set"; any other value in the
    /// source replaces the default in the copy.
    /// </summary>
    public int useSelfPosition = -1;
    public int preparationEffect = -1;
    public ActorAOECenterSelection centerSelectionType = ActorAOECenterSelection.UNDEF;
    public ActorAOEDirectionSelection directionSelectionType = ActorAOEDirectionSelection.UNDEF;
    public int useRandomPosition = -1;
    public int useScreenCenter = -1;
    public int useTaunt = -1;
    public int makeDamage = -1;
    public int stopIfOwnerDead = -1;
    public int healer = -1;
    public int centerNumber = -1;
    public ActorStunProfile stunProfile;
    public ActorKnockBackProfile knockBack;
    public ActorTurnToEvilProfile turnToEvil;
    public List<ActorModification> forAttack;
    public List<IInfluenceSatelite> satelitesForTarget;
    public List<IInfluenceSatelite> satelitesForCaster;
    public AbilityDragProfile dragProfile;
    public ActorDamageProfile damageProfile;
    public GameObject effectPrefab;
    public ActorShakeProfile shakeProfile;
    public ActorDotProfile dotProfile;
    public ActorFormProfile form;
    public ActorProjectileProfile projectile;

    public ActorAOEProfile(ActorAOEProfile other)
    {
        LangUtils.Override(ref stunProfile, other.stunProfile);
        LangUtils.Override(ref knockBack, other.knockBack);
        LangUtils.Override(ref turnToEvil, other.turnToEvil);
        LangUtils.Override(ref satelitesForTarget, other.satelitesForTarget);
        LangUtils.Override(ref satelitesForCaster, other.satelitesForCaster);
        LangUtils.Override(ref forAttack, other.forAttack);
        LangUtils.Override(ref dragProfile, other.dragProfile);
        LangUtils.Override(ref damageProfile, other.damageProfile);
        LangUtils.Override(ref effectPrefab, other.effectPrefab);
        LangUtils.Override(ref dotProfile, other.dotProfile);
        LangUtils.Override(ref shakeProfile, other.shakeProfile);
        LangUtils.Override(ref form, other.form);
        LangUtils.Override(ref projectile, other.projectile);

        // Each check below copies a value only when it differs from its sentinel. For example, a
        // source delay of 0.3 replaces NaN, while a source delay of NaN leaves NaN in place.
        if (!float.IsNaN(other.delay))
        {
            delay = other.delay;
        }
        if (!float.IsNaN(other.effectDelay))
        {
            effectDelay = other.effectDelay;
        }
        if (!float.IsNaN(other.period))
        {
            period = other.period;
        }
        if (!float.IsNaN(other.duration))
        {
            duration = other.duration;
        }
        if (other.centerSelectionType != ActorAOECenterSelection.UNDEF)
        {
            centerSelectionType = other.centerSelectionType;
        }
        if(other.directionSelectionType != ActorAOEDirectionSelection.UNDEF)
        {
            directionSelectionType = other.directionSelectionType;
        }
        if (other.useSelfPosition != -1)
        {
            useSelfPosition = other.useSelfPosition;
        }
        if (other.preparationEffect != -1)
        {
            preparationEffect = other.preparationEffect;
        }
        if (other.useRandomPosition != -1)
        {
            useRandomPosition = other.useRandomPosition;
        }
        if (other.useScreenCenter != -1)
        {
            useScreenCenter = other.useScreenCenter;
        }
        if (other.useTaunt != -1)
        {
            useTaunt = other.useTaunt;
        }
        if (other.makeDamage != -1)
        {
            makeDamage = other.makeDamage;
        }
        if (other.stopIfOwnerDead != -1)
        {
            stopIfOwnerDead = other.stopIfOwnerDead;
        }
        if (other.healer != -1)
        {
            healer = other.healer;
        }
        if (other.centerNumber != -1)
        {
            centerNumber = other.centerNumber;
        }
        if (0 < other.soundId.Length)
        {
            soundId = other.soundId;
        }
    }
    /// <summary>
    /// Leaves every field at its sentinel or null, so the profile starts fully unset.
    /// </summary>
    public ActorAOEProfile()
    {
    }
}

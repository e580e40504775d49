/*
 * Holds one ability's configuration and its runtime cooldown and cast-limit state. CreateInstance
 * builds the concrete subclass named in the AbilityRef by reflection and runs Init, which copies
 * the config and passes the parameter XML to the InitParams hook. Each frame, Update counts down
 * the remaining cooldown and refreshes the UI button, and available combines that timer with the
 * cast counter. Static helpers wrap actor modifications into timed satellites appended to
 * caller-owned lists. Destroy releases the button and returns cached attack profiles.
 */
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// Profile for actors' ability
/// </summary>
public class ActorAbilityProfile
{
    /// <summary>
    /// Full cooldown length. _cooldownSecRest is the time still left on the current cooldown,
    /// counted down in Update.
    /// </summary>
    private float _cooldownSec = 1f;
    private float _cooldownSecRest;
    private int _castCounter;
    /// <summary>
    /// Set by ApplySmallCoolDown; while true the ability counts as available even though
    /// _cooldownSecRest may still be above zero.
    /// </summary>
    private bool _smallCoolDown;

    public Vector3 position; // Ability's target position. NOTE: it's not actor's position.
    public bool positionActual;
    public AbilityRef reference;
    public ActorTargets targets;
    public AbilityButton uiButton;

    public bool autoCast = true;
    public bool skipFirstCast;
    public float hpPart = 1f;
    public int amountCallback = 1;
    /// <summary>
    /// Below zero means unlimited casts; IncreaseCounter only counts when this is zero or more.
    /// </summary>
    public int castLimit = -1;
    public bool slow;
    public List<IInfluenceSatelite> actorSatelites;
    public ActorAnimationProfile animProfile = new ActorAnimationProfile();
    public AbilityDragProfile dragProfile;
    public List<ActorModification> passiveBuff;
    public List<AbilityProfile<ActorAOEProfile>> aoeProfiles;
    public List<AbilityProfile<AbilityAttackProfile>> attackProfiles;

    public float cooldownSec
    {
        get
        {
            return _cooldownSec;
        }
        // Shortening the cooldown also clamps the running timer: with 3 s left, setting 2 s leaves
        // 2 s left, while setting 5 s leaves 3 s.
        set
        {
            _cooldownSec = value;
            if (_cooldownSecRest > value)
            {
                _cooldownSecRest = value;
            }
        }
    }

    public bool available
    {
        get
        {
            // The small cooldown bypasses the timer. With castLimit 2, the limit check passes for
            // counters 0 and 1 and fails once two casts have been counted.
            var cooldownOK = _smallCoolDown || _cooldownSecRest <= 0f;
            var limitOK = castLimit < 0 || _castCounter < castLimit;
            return cooldownOK && limitOK;
        }
    }

    /// <summary>
    /// Starts a full cooldown and drops any small-cooldown flag; the resolver and actor arguments
    /// are not used here.
    /// </summary>
    public void ApplyCoolDown(ActorsResolver resolver, Actor actor)
    {
        _smallCoolDown = false;
        _cooldownSecRest = cooldownSec;
    }

    /// <summary>
    /// Sets a 0.5 s timer that drives the UI progress but does not block casting, since the flag
    /// keeps available true.
    /// </summary>
    public void ApplySmallCoolDown()
    {
        _smallCoolDown = true;
        _cooldownSecRest = 0.5f;
    }

    public void IncreaseCounter()
    {
        if (0 <= castLimit)
        {
            _castCounter++;
        }
    }

    public void ResetCoolDown()
    {
        _cooldownSecRest = 0f;
    }
    /// <summary>
    /// Releases the UI button and returns each attack profile's object to ObjectCache, nulling the
    /// references so a second call does nothing.
    /// </summary>
    public void Destroy()
    {
        if (null != uiButton)
        {
            uiButton.Release();
            uiButton = null;
        }
        if (null != attackProfiles)
        {
            attackProfiles.ForEach(a =>
            {
                ObjectCache.Delete(a.profile);
                a.profile = null;
            });
            attackProfiles.Clear();
            attackProfiles = null;
        }
    }

    /// <summary>
    /// While the timer is positive, subtracts the frame time and returns true only on the frame it
    /// reaches zero, clamping any overshoot. For example, 0.02 s left and a 0.033 s frame gives
    /// -0.013, which is stored as 0. With no cooldown running it returns false.
    /// </summary>
    public bool Update(ActorsResolver resolver)
    {
        if (0f < _cooldownSecRest)
        {
            _cooldownSecRest -= Time.deltaTime;
            if (null != uiButton)
            {
                uiButton.SetCooldownProgress(cooldownSec, _cooldownSecRest);
            }
            if (_cooldownSecRest <= 0f)
            {
                _cooldownSecRest = 0f;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// conf.classAbility must name a type that Type.GetType can resolve, that derives from
    /// ActorAbilityProfile and that has a public parameterless constructor; Init(conf) then fills
    /// it from the config.
    /// </summary>
    public static ActorAbilityProfile CreateInstance(AbilityRef conf)
    {
        object instance = Activator.CreateInstance( Type.GetType(conf.classAbility));
        ActorAbilityProfile actorAbilityProfile = instance as ActorAbilityProfile;
        actorAbilityProfile.Init(conf);
        return actorAbilityProfile;
    }

    /// <summary>
    /// Adds one satellite per modification. When ActorConfCalculator reports an off-hand
    /// counterpart of the property, it also adds a second, effect-less satellite applying the same
    /// operator and value to that counterpart.
    /// </summary>
    public static void AddModificationSatelites(
            object parent_,
            List<AbilityXmlHelper.ActorMod> actorModList,
            ref List<IInfluenceSatelite> satelites)
    {
        foreach (var actorMod in actorModList)
        {
            AddModificationSatelite(parent_, actorMod, ref satelites, true);
            var offModifier = ActorConfCalculator.GetOffHandProperty(actorMod.am.property_);
            if (offModifier != ActorProperty.UNDEFINED)
            {
                var offActorMod = new ActorModification(offModifier, actorMod.am.operator_, actorMod.am.value_);
                // AddModificationSatelite reads the modification from actorMod, so the off-hand
                // one is swapped in temporarily and the original restored afterwards, leaving the
                // caller's ActorMod unchanged.
                var original = actorMod.am;
                actorMod.am = offActorMod;
                AddModificationSatelite(parent_, actorMod, ref satelites, false);
                actorMod.am = original;
            }
        }   
    }

    /// <summary>
    /// Adds the satelite for changing actor's property.
    /// </summary>
    /// <param name="parent_">Parent.</param>
    /// <param name="actorMod">Actor mod.</param>
    /// <param name="satelites">Satelites.</param> 
    public static void AddModificationSatelite(
            object parent_,
            AbilityXmlHelper.ActorMod actorMod,
            ref List<IInfluenceSatelite> satelites,
            bool withEffect)
    {
        // Without the effect, an empty prefab name and NUM_DUMMIES are passed; the sound id is
        // passed either way.
        string effectPrefabName = string.Empty;
        DummyMgr.Type dummyType = DummyMgr.Type.NUM_DUMMIES;
        if (withEffect)
        {
            effectPrefabName = actorMod.effect.prefabName;
            dummyType = actorMod.effect.dummy;
        }
        
        var satellite = new ModificationSatelite(actorMod.am, effectPrefabName, dummyType, actorMod.sfx.soundId);
        AddTimeSatelite(parent_, satellite, actorMod.duration, actorMod.rate, ref satelites);
    }
    /// <summary>
    /// Uses a rate of 100 when none is given.
    /// </summary>
    public static void AddTimeSatelite(object parent_, ActorAction cmd, float duration, ref List<IInfluenceSatelite> satelites)
    {
        AddTimeSatelite(parent_, cmd, duration, 100, ref satelites);
    }

    public static void AddTimeSatelite(object parent_, ActorAction cmd, float duration, int rate, ref List<IInfluenceSatelite> satelites)
    {
        var actorTimeSatelite = new ActorTimeSatelite(cmd, duration) { parent = parent_, rate = rate };
        AddSatelite(actorTimeSatelite, ref satelites);
    }

    /// <summary>
    /// Creates the list on first use, which is why it is passed by ref: a caller's null field ends
    /// up holding the new list.
    /// </summary>
    public static void AddSatelite(IInfluenceSatelite satelite, ref List<IInfluenceSatelite> satelites)
    {
        if (satelites == null)
        {
            satelites = new List<IInfluenceSatelite>();
        }
        satelites.Add(satelite);
    }

    /// <summary>
    /// Init
    /// </summary>
    public virtual void Init()
    {
    }

    /// <summary>
    /// Init profile with referense
    /// </summary>
    protected virtual void Init(AbilityRef conf)
    {
        // Any non-zero conf.slow turns slow on, and the cooldown goes through the cooldownSec
        // setter so a running timer is clamped.
        animProfile.animationName = conf.castAnimation;
        animProfile.time = conf.castTime;
        cooldownSec = conf.cooldown;
        targets = conf.targets;
        slow = (0 != conf.slow);
        castLimit = conf.limit;
        reference = conf;

        // Runs last, so subclass overrides of InitParams see the fields above already set.
        InitParams(conf.paramsXml);
    }

    protected virtual void InitParams(XmlNode node)
    {
    }

    public virtual void EmmitAction(ActorsResolver resolver, Actor actor, int callNumber)
    {
    }

    /// <summary>
    /// Uses reference.id, so it relies on Init(conf) having set reference.
    /// </summary>
    public override string ToString()
    {
        return reference.id;
    }
}

/*
 * Turns ability and attack XML nodes into actor profile objects. AttackProfile,
 * AbilityProfileAttack and AbilityAOEProfile are the entry points; they read the hit, approach or
 * aoe parts through the smaller readers below. Optional-section readers such as StunProfile, Form
 * and DotProfile return null when their element is absent. Effect references in an "i" attribute
 * are 1-based positions in the shared effects list of prefab names. After a hit or AOE profile is
 * built, the Add*Satelites helpers append modification, effect and sound satellites to its
 * separate target and caster lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class AbilityXmlHelper
{
    /// <summary>
    /// Pairs one parsed modification with its optional timed effect and sound. It also holds the
    /// modification's rate (100 unless the element gives a non-negative one), its duration and
    /// whether it replaces an existing modification. Instances are built only by GetActorModList
    /// and handed to ActorAbilityProfile.AddModificationSatelites.
    /// </summary>
    public class ActorMod
    {
        public ActorModification am;
        public ActorTimeEffect effect;
        public ActorTimeSFX sfx;

        public float duration;
        public int rate;
        public bool override_;
    }

    /// <summary>
    /// Separator for the approach "animations" attribute, so "run,jump" splits into two names.
    /// </summary>
    public static char[] delimiterChars = { ',' };

    /// <summary>
    /// Used by AttackProfile to reach the hit element again when it attaches satellites.
    /// </summary>
    public static XmlNode Attack(XmlNode data) { return XmlHelper.ChildNode(data, "attack"); }
    public static XmlNode Hit(XmlNode data) { return XmlHelper.ChildNode(data, "hit"); }
    public static XmlNode AOE(XmlNode data) { return XmlHelper.ChildNode(data, "aoe"); }

    public static XmlNode ModToTarget(XmlNode data) { return XmlHelper.ChildNode(data, "mod_to_target"); }
    public static XmlNode Mod(XmlNode data) { return XmlHelper.ChildNode(data, "mod"); }

    /// <summary>
    /// The callers test whether time is above zero to decide whether an explicit animation time was
    /// given.
    /// </summary>
    public static ActorAnimationProfile AnimationProfile(XmlNode data)
    {
        return new ActorAnimationProfile(XmlHelper.StringOrEmptyAttribute(data, "animation"),
                                         XmlHelper.FloatOrNanAttribute(data, "time"));
    }

    public static int AlwaysCrit(XmlNode data) { return XmlHelper.IntOrNegativeAttribute(data, "always_crit"); }
    public static int MakeDamage(XmlNode data) { return XmlHelper.IntOrNegativeAttribute(data, "make_damage"); }

    /// <summary>
    /// Checks stun, fear, knockup and sleep in that order, and the first element found wins. A node
    /// holding both fear and sleep gives a FEAR profile. Only knockup fills param, from its height
    /// attribute. Returns null when none of the four is present.
    /// </summary>
    public static ActorStunProfile StunProfile(XmlNode data, List<String> effects)
    {
        XmlNode stun = data.SelectSingleNode("stun");
        ActorStunProfile base_ = null;
        if (stun != null)
        {
            base_ = StunProfileWithoutType(stun, effects);
            base_.type = ActorStunProfile.Type.STUN;
        }
        else
        {
            XmlNode fear = data.SelectSingleNode("fear");
            if (fear != null)
            {
                base_ = StunProfileWithoutType(fear, effects);
                base_.type = ActorStunProfile.Type.FEAR;
            }
            else
            {
                XmlNode knockUp = data.SelectSingleNode("knockup");
                if (knockUp != null)
                {
                    base_ = StunProfileWithoutType(knockUp, effects);
                    base_.type = ActorStunProfile.Type.KNOCKUP;
                    base_.param = XmlHelper.FloatAttribute(knockUp, "height");
                }
                else
                {
                    XmlNode sleep = data.SelectSingleNode("sleep");
                    if (sleep != null)
                    {
                        base_ = StunProfileWithoutType(sleep, effects);
                        base_.type = ActorStunProfile.Type.SLEEP;
                    }
                }
            }
        }

        return base_;
    }

    /// <summary>
    /// Returns null without a knockback element. The duration comes from the "d" attribute through
    /// the infinity-default reader.
    /// </summary>
    public static ActorKnockBackProfile KnockBackProfile(XmlNode data)
    {
        XmlNode knockback = data.SelectSingleNode("knockback");
        ActorKnockBackProfile base_ = null;
        if (knockback != null)
        {
            base_ = new ActorKnockBackProfile
            {
                distance     = Distance(knockback),
                speed        = XmlHelper.FloatAttribute(knockback, "speed"),
                acceleration = XmlHelper.FloatOrNanAttribute(knockback, "acceleration"),
                canMove      = XmlHelper.IntOrNegativeAttribute(knockback, "can_move"),
                duration     = XmlHelper.FloatOrInfinityAttribute(knockback, "d")
            };

            float rate = XmlHelper.FloatOrNanAttribute(knockback, "rate");
            // When the rate reader yields NaN, the multiplier becomes 1.0, so rate="0.5" gives 0.5
            // and no usable rate gives 1.0.
            base_.rate = (float.IsNaN(rate)) ? 1.0f : rate;
        }

        return base_;
    }

    /// <summary>
    /// Reads the turn_to_evil element with the same rate default as KnockBackProfile, and returns
    /// null when the element is absent.
    /// </summary>
    public static ActorTurnToEvilProfile TurnToEvilProfile(XmlNode data)
    {
        XmlNode node = data.SelectSingleNode("turn_to_evil");
        ActorTurnToEvilProfile base_ = null;
        if (node != null)
        {
            base_ = new ActorTurnToEvilProfile
            {
                duration = Duration(node)
            };

            float rate = XmlHelper.FloatOrNanAttribute(node, "rate");
            base_.rate = (float.IsNaN(rate)) ? 1.0f : rate;
        }

        return base_;
    }

    /// <summary>
    /// The element name is "sound" plus the suffix, so the suffix "Hit" looks up a soundHit child
    /// and returns its v attribute. An absent element gives an empty string, not null.
    /// </summary>
    public static String Sound(XmlNode data, String attributeSuffix)
    {
        XmlNode soundNode = data.SelectSingleNode("sound" + attributeSuffix);
        if (soundNode != null)
            return XmlHelper.StringAttribute(soundNode, "v");
        else
            return String.Empty;
    }

    public static ActorProjectileProfile Projectile(XmlNode data, List<String> effects)
    {
        XmlNode projectile = data.SelectSingleNode("projectile");
        ActorProjectileProfile base_ = null;
        if (projectile != null)
        {
            // The index is 1-based. i="3" loads effects[2], and any value of 0 or below leaves
            // prefab null.
            int index = XmlHelper.IntOrNegativeAttribute(projectile, "i");
            base_ = new ActorProjectileProfile
            {
                delay = XmlHelper.FloatOrNanAttribute(projectile, "delay"),
                velocity = XmlHelper.FloatOrNanAttribute(projectile, "velocity"),
                prefab = 0 < index ? DungeonUtils.LoadFXPrefab(effects[index - 1]) : null,
                selfGuided = XmlHelper.IntOrNegativeAttribute(projectile, "self_guided")
            };

            base_.effectPrefab = EffectPrefab(projectile, effects, "effect");
            base_.effectStartPrefab = EffectPrefab(projectile, effects, "effect_for_start");
            base_.effectFinishPrefab = EffectPrefab(projectile, effects, "effect_for_finish");
        }
        return base_;
    }

    /// <summary>
    /// Shared body for all four stun kinds. It fills the animation, rate and optional effect, and
    /// the caller sets type afterwards.
    /// </summary>
    public static ActorStunProfile StunProfileWithoutType(XmlNode data, List<String> effects)
    {
        var stun = new ActorStunProfile
        {
            animProfile = AnimationProfile(data),
            rate = XmlHelper.FloatAttribute(data, "rate")
        };

        // An empty animation name falls back to "idle1".
        if (0 == stun.animProfile.animationName.Length)
            stun.animProfile.animationName = "idle1";

        // The effect child keeps its dummy and prefab name but no duration.
        stun.effect = GetActorTimeEffectWithoutDuration(effects, data, "effect");
        stun.withEffect = XmlHelper.IntOrNegativeAttribute(data, "with_effect");
        return stun;
    }

    public static ActorShakeProfile ShakeProfile(XmlNode data)
    {
        XmlNode shake = data.SelectSingleNode("shake");
        ActorShakeProfile base_ = null;
        if (shake != null)
        {
            base_ = new ActorShakeProfile
            {
                magnitude = XmlHelper.FloatAttribute(shake, "mgnt"),
                duration = XmlHelper.FloatAttribute(shake, "d")
            };
        }

        return base_;
    }

    /// <summary>
    /// Tries sector, rectangle, circle, ring and cross in that order and uses the first one found.
    /// Returns null when none exists, and AOEProfile then supplies its own circle.
    /// </summary>
    public static ActorFormProfile Form(XmlNode data)
    {
        ActorFormProfile base_ = null;
        XmlNode sector = data.SelectSingleNode("sector");
        if (sector == null)
        {
            sector = data.SelectSingleNode("rectangle");
            if (sector == null)
            {
                sector = data.SelectSingleNode("circle");
                if (sector == null)
                {
                    sector = data.SelectSingleNode("ring");
                    if (sector == null)
                    {
                        sector = data.SelectSingleNode("cross");
                    }
                }
            }
        }

        if (sector != null)
        {
            // The element's own name is turned into the AOEType through LangUtils.StringToEnum.
            // Circle gets only the shared distance. Sector adds angle, rectangle and cross add
            // width, and ring adds dead_zone.
            base_ = new ActorFormProfile { aoeType = LangUtils.StringToEnum<ActorFormProfile.AOEType>(sector.Name) };
            base_.distance = Distance(sector);
            switch (base_.aoeType)
            {
                case ActorFormProfile.AOEType.SECTOR:
                    base_.angle = Angle(sector);
                    break;
                case ActorFormProfile.AOEType.RECTANGLE:
                    base_.width = Width(sector);
                    break;
                case ActorFormProfile.AOEType.CROSS:
                    base_.width = Width(sector);
                    break;
                case ActorFormProfile.AOEType.RING:
                    base_.deadZone = XmlHelper.FloatAttribute(sector, "dead_zone");
                    break;
            }
        }

        return base_;
    }

    /// <summary>
    /// An empty or missing type attribute yields UNDEF; any other text is parsed into the enum.
    /// </summary>
    public static ActorApproachProfile.Type GetApproachType(XmlNode data)
    {
        string type = XmlHelper.StringOrEmptyAttribute(data, "type");
        return (0 < type.Length) ? LangUtils.StringToEnum<ActorApproachProfile.Type>(type) : 
                                   ActorApproachProfile.Type.UNDEF;
    }

    public static DamageType GetDamageType(XmlNode data)
    {
        string type = XmlHelper.StringOrEmptyAttribute(data, "damage_type");
        return (0 < type.Length) ? LangUtils.StringToEnum<DamageType>(type) : DamageType.UNDEF;
    }

    /// <summary>
    /// Builds the hit profile from the hit child and returns null when it is absent. The main-hand
    /// part collects stun, shake, knockback, turn-to-evil, form, sounds, projectile, dot, damage
    /// type and nested AOE, all read from the same hit element.
    /// </summary>
    public static ActorHitProfile HitProfile(XmlNode data, List<String> effects, object parent_, bool isAbility)
    {
        XmlNode hit = data.SelectSingleNode("hit");
        if (hit != null)
        {
            ActorHitProfile ap = ObjectCache.New<ActorHitProfile>();
            ap.alwaysCrit = AlwaysCrit(hit);
            ap.forAttack = ModList(hit);            

            // Ability hits always hit and block ability casting. Their crit flag is reduced to 0
            // or 1, so always_crit="3" becomes 1 and anything not above zero becomes 0.
            // Non-ability hits keep the raw value.
            if (isAbility)
            {
                ap.alwaysHit = 1;
                ap.alwaysCrit = (0 < ap.alwaysCrit) ? 1 : 0;
                ap.blockAbilityCast = 1;
            }
            
            ObjectCache.Delete(ap.mainHand = ObjectCache.New<ActorHitOneHandProfile>());

            // Damage is switched off only when make_damage reads exactly 0. Any other value read
            // sets 1.
            ap.mainHand.makeDamage = (0 == MakeDamage(hit)) ? 0 : 1;
            ap.mainHand.stunProfile = StunProfile(hit, effects);
            ap.mainHand.shake = ShakeProfile(hit);
            ap.mainHand.knockBack = KnockBackProfile(hit);
            ap.mainHand.turnToEvil = TurnToEvilProfile(hit);
            ap.mainHand.form = Form(hit);

            ap.mainHand.hitSoundId = Sound(hit, "Hit");
            ap.mainHand.attackSoundId = Sound(hit, "Attack");
            ap.mainHand.applySoundId = Sound(hit, "Apply");
                        
            ap.mainHand.projectile = Projectile(hit, effects);
            ap.mainHand.dot = DotProfile(hit, effects);
            ap.mainHand.mainDamageType = GetDamageType(hit);

            // The nested aoe child receives the same effects list and parent as the hit.
            ap.mainHand.aoe = AOEProfileByNode(hit, effects, parent_);

            // The animation goes into critAnimProfile only when alwaysCrit is exactly 1, and into
            // animProfile otherwise. defaultAnimationTime is 1 when the read time is above zero,
            // and -1 otherwise.
            if (ap.alwaysCrit == 1)
            {
                ap.mainHand.critAnimProfile = AnimationProfile(hit);
                ap.mainHand.defaultAnimationTime = 0.0f < ap.mainHand.critAnimProfile.time ? 1 : -1;
            }
            else
            {
                ap.mainHand.animProfile = AnimationProfile(hit);
                ap.mainHand.defaultAnimationTime = 0.0f < ap.mainHand.animProfile.time ? 1 : -1;
            }                

            return ap;
        }                

        return null;
    }

    /// <summary>
    /// Each flag is true only when its attribute reads exactly 1. When type is empty, the profile
    /// keeps its default type.
    /// </summary>
    public static ActorChangeTargetProfile ChangeTargetProfile(XmlNode data)
    {
        XmlNode changeTarget = data.SelectSingleNode("change_target");
        ActorChangeTargetProfile base_ = null;
        if (changeTarget != null)
        {
            base_ = new ActorChangeTargetProfile
            {
                lock_              = (1 == XmlHelper.IntOrNegativeAttribute(changeTarget, "lock")),
                resetAggroList     = (1 == XmlHelper.IntOrNegativeAttribute(changeTarget, "reset_al_before")),
                resetAggroListThen = (1 == XmlHelper.IntOrNegativeAttribute(changeTarget, "reset_al_after"))
            };

            string type = XmlHelper.StringOrEmptyAttribute(changeTarget, "type");
            if (0 < type.Length)
            {
                base_.type = LangUtils.StringToEnum<ActorChangeTargetProfile.Type>(type);
            }            
        }

        return base_;
    }

    /// <summary>
    /// Reads the approach element into a profile taken from ObjectCache, and returns null when the
    /// element is absent. blockAbilityCast is always set to 1. animations stays unassigned when the
    /// attribute is empty.
    /// </summary>
    public static ActorApproachProfile ApproachProfile(XmlNode data)
    {
        XmlNode approach = data.SelectSingleNode("approach");
        ActorApproachProfile base_ = null;
        if (approach != null)
        {
            base_ = ObjectCache.New<ActorApproachProfile>();
            
            base_.changeTargetProfile = ChangeTargetProfile(approach);
            base_.forApproach  = ModList(approach);
            base_.type         = GetApproachType(approach);
            base_.attackDistance = XmlHelper.FloatOrNanAttribute(approach, "distance");
            base_.blockAbilityCast = 1;
            base_.jumpSize     = XmlHelper.IntOrNegativeAttribute(approach, "jump_size");

            string animations = XmlHelper.StringOrEmptyAttribute(approach, "animations");
            if (0 < animations.Length)
            {
                base_.animations = animations.Split(AbilityXmlHelper.delimiterChars);
            }            
        }

        return base_;
    }

    /// <summary>
    /// Reads delta_hp as an integer amount from v plus a DamageType from type. Returns null when
    /// the element is absent.
    /// </summary>
    public static ActorDamageProfile DamageProfile(XmlNode data)
    {
        XmlNode dhp = data.SelectSingleNode("delta_hp");
        if (dhp != null)
        {
            return new ActorDamageProfile
            {
                damage = Value(dhp),
                damageType = XmlHelper.EnumAttribute<DamageType>(dhp, "type")
            };
        }
        return null;
    }

    /// <summary>
    /// The prefab index comes from the drag element, while distance is read from the enclosing
    /// node.
    /// </summary>
    public static AbilityDragProfile DragProfile(XmlNode data, List<String> effects)
    {
        XmlNode drag = data.SelectSingleNode("drag");
        if (drag != null)
        {
            return new AbilityDragProfile(DungeonUtils.LoadFXPrefab(effects[XmlHelper.IntAttribute(drag, "i") - 1]), 
                XmlHelper.FloatAttribute(data, "distance"));
        }
        return null;
    }

    /// <summary>
    /// Loads the prefab named by the child's 1-based i attribute, or returns null when that child
    /// is missing.
    /// </summary>
    public static GameObject EffectPrefab(XmlNode data, List<String> effects, string nodeName)
    {
        XmlNode edata = data.SelectSingleNode(nodeName);
        if (edata != null)
            return DungeonUtils.LoadFXPrefab(effects[XmlHelper.IntAttribute(edata, "i") - 1]);
        return null;
    }

    /// <summary>
    /// Parses the aoe child when present; unlike AOEProfile, it returns null otherwise.
    /// </summary>
    public static ActorAOEProfile AOEProfileByNode(XmlNode data, List<String> effects, object parent_)
    {
        XmlNode aoe = data.SelectSingleNode("aoe");
        if (aoe != null)
        {
            return AOEProfile(aoe, effects, parent_);
        }
        return null;
    }

    /// <summary>
    /// Reads attributes from the aoe element itself and sub-profiles from its children. A profile
    /// is always returned, even when no attribute is set.
    /// </summary>
    public static ActorAOEProfile AOEProfile(XmlNode data, List<String> effects, object parent_)
    {
        ActorAOEProfile base_ = new ActorAOEProfile
        {
            dotProfile         = DotProfile(data, effects),
            stunProfile        = StunProfile(data, effects),
            knockBack          = KnockBackProfile(data),
            turnToEvil         = TurnToEvilProfile(data),
            shakeProfile       = ShakeProfile(data),
            forAttack          = ModList(data),
            delay              = Delay(data),
            effectDelay        = XmlHelper.FloatOrNanAttribute(data, "effect_delay"),
            damageProfile      = DamageProfile(data),
            dragProfile        = DragProfile(data, effects),
            effectPrefab       = EffectPrefab(data, effects, "effect"),
            useSelfPosition    = XmlHelper.IntOrNegativeAttribute(data, "use_self_position"),
            useTaunt           = XmlHelper.IntOrNegativeAttribute(data, "use_taunt"),
            stopIfOwnerDead    = XmlHelper.IntOrNegativeAttribute(data, "stop_if_owner_dead"),

            duration           = XmlHelper.FloatOrNanAttribute(data, "d"),
            period             = XmlHelper.FloatOrNanAttribute(data, "period"),
            makeDamage         = (0 == MakeDamage(data)) ? 0 : 1,
            form               = Form(data),
            healer             = XmlHelper.IntOrNegativeAttribute(data, "healer"),
            soundId            = XmlHelper.StringOrEmptyAttribute(data, "sfx"),
            centerNumber       = XmlHelper.IntOrNegativeAttribute(data, "center_number"),
            projectile         = Projectile(data, effects),
            preparationEffect  = XmlHelper.IntOrNegativeAttribute(data, "preparation")
        };

        // Without center_type, use_self_position="2" selects FOR_CASTER and any other value
        // selects ATTACK_TARGET. An explicit center_type overrides both.
        string center_type = XmlHelper.StringOrEmptyAttribute(data, "center_type");
        if (0 == center_type.Length)
        {
            base_.centerSelectionType = (2 == base_.useSelfPosition) ?
            ActorAOECenterSelection.FOR_CASTER : ActorAOECenterSelection.ATTACK_TARGET;
        }
        else
        {
            base_.centerSelectionType = LangUtils.StringToEnum<ActorAOECenterSelection>(center_type);
        }

        string direction_type = XmlHelper.StringOrEmptyAttribute(data, "direction_type");
        if (0 == direction_type.Length)
        {
            // Missing direction_type defaults to FORWARD_CASTER.
            base_.directionSelectionType = ActorAOEDirectionSelection.FORWARD_CASTER;
        }
        else
        {
            base_.directionSelectionType = LangUtils.StringToEnum<ActorAOEDirectionSelection>(direction_type);
        }

        // Если не задана форма эффекта, то он имеет форму круга.
        if (null == base_.form)
        {
            base_.form = new ActorFormProfile
            {
                distance = Distance(data),
                aoeType = ActorFormProfile.AOEType.CIRCLE
            };
        }

        // These run after form is settled. Target-side and caster-side satellites go to separate
        // lists, each in the order mod, effect, sfx.
        AddModSatelites(parent_, effects, data, "mod_to_target", ref base_.satelitesForTarget);
        AddEffectSatelites(parent_, effects, data, "effect_to_target", ref base_.satelitesForTarget);
        AddSFXSatelites(parent_, data, "sfx_to_target", ref base_.satelitesForTarget);
        AddModSatelites(parent_, effects, data, "mod_to_caster", ref base_.satelitesForCaster);
        AddEffectSatelites(parent_, effects, data, "effect_to_caster", ref base_.satelitesForCaster);
        AddSFXSatelites(parent_, data, "sfx_to_caster", ref base_.satelitesForCaster);

        // Если в профиле не указанно время, то следует считать его равным delay
        if (float.IsNaN(base_.duration))
            base_.duration = base_.delay;

        // Переносим эффект
        int effectAfterDelay = XmlHelper.IntOrNegativeAttribute(data, "effect_after_delay");
        // effect_after_delay="1" copies delay into effectDelay only when effect_delay was not
        // given. For example, delay 0.5 gives effectDelay 0.5, while an explicit effect_delay of
        // 0.2 stays 0.2.
        if (float.IsNaN(base_.effectDelay) && effectAfterDelay == 1)
            base_.effectDelay = base_.delay;

        return base_;
    }

    // Ability
    // ------------------------------------------------------------------------

    public static AbilityProfile<ActorAOEProfile> AbilityAOEProfile(XmlNode data,
                                                                    ActorAbilityProfile parent_)
    {
        // Effects come from the parent's reference, and the parent itself becomes the satellites'
        // parent. An amount not above zero counts as 1, so amount="3" gives 3 and a missing value
        // gives 1.
        ActorAOEProfile base_ = AOEProfile(data, parent_.reference.effects, parent_);
        int amount = XmlHelper.IntOrNegativeAttribute(data, "amount");
        return new AbilityProfile<ActorAOEProfile>(base_, 0 < amount ? amount : 1)
        {
            parent = parent_
        };
    }

    /// <summary>
    /// Returns null without a dot element. The dot's effect has no duration, and its damage comes
    /// from a nested delta_hp.
    /// </summary>
    public static ActorDotProfile DotProfile(XmlNode data, List<String> effects)
    {
        XmlNode dot = data.SelectSingleNode("dot");
        ActorDotProfile base_ = null;
        if (dot != null)
        {
            base_ = new ActorDotProfile
            {
                forAttack     = ModList(dot),
                period        = Period(dot),
                duration      = XmlHelper.FloatOrNanAttribute(dot, "d"),
                damageProfile = DamageProfile(dot),
                effect        = GetActorTimeEffectWithoutDuration(effects, dot, "effect"),
                withEffect    = XmlHelper.IntOrNegativeAttribute(dot, "with_effect")
            };
        }

        return base_;
    }

    // Attack
    // ------------------------------------------------------------------------

    public static AbilityProfile<AbilityAttackProfile> AbilityProfileAttack(XmlNode data, 
                                                                            ActorAbilityProfile parent_, bool isAbility)
    {
        // Unlike AbilityAOEProfile, this passes parent_.reference, not parent_, as the satellite
        // parent. The amount rule is the same: values not above zero become 1.
        AbilityAttackProfile base_ = AttackProfile(data, parent_.reference, parent_.reference.effects, isAbility);
        int amount = XmlHelper.IntOrNegativeAttribute(data, "amount");
        return new AbilityProfile<AbilityAttackProfile>(base_, 0 < amount ? amount : 1)
        {
            parent = parent_
        };
    }

    /// <summary>
    /// Satellites are attached only when a hit profile exists. They are read from the hit element
    /// into the main-hand lists, after HitProfile has filled those profiles.
    /// </summary>
    public static AbilityAttackProfile AttackProfile(XmlNode data, object parent_ , List<String> effects, bool isAbility)
    {
        AbilityAttackProfile ap = ObjectCache.New<AbilityAttackProfile>();
        ap.hitProfile = HitProfile(data, effects, parent_, isAbility);
        ap.approachProfile = ApproachProfile(data);

        if (ap.hitProfile != null)
        {
            XmlNode hit = Hit(data);
            AddModSatelites(parent_, effects, hit, "mod_to_target", ref ap.hitProfile.mainHand.satelitesForTarget);
            AddEffectSatelites(parent_, effects, hit, "effect_to_target", ref ap.hitProfile.mainHand.satelitesForTarget);
            AddSFXSatelites(parent_, hit, "sfx_to_target", ref ap.hitProfile.mainHand.satelitesForTarget);
            AddModSatelites(parent_, effects, hit, "mod_to_caster", ref ap.hitProfile.mainHand.satelitesForCaster);
            AddEffectSatelites(parent_, effects, hit, "effect_to_caster", ref ap.hitProfile.mainHand.satelitesForCaster);
            AddSFXSatelites(parent_, hit, "sfx_to_caster", ref ap.hitProfile.mainHand.satelitesForCaster);
        }
        
        return ap;
    }

    public static void AddModSatelites(object parent_, List<String> effects, XmlNode data,
                                       string nodeName, ref List<IInfluenceSatelite> satelites)
    {
        XmlNode node = data.SelectSingleNode(nodeName);
        if (node != null)
        {
            // The node is cast to XmlElement; GetActorModList returns null when the cast gives
            // null.
            List<ActorMod> mods = GetActorModList(effects, node as XmlElement);
            ActorAbilityProfile.AddModificationSatelites(parent_, mods, ref satelites);
        }
    }

    public static void AddEffectSatelites(object parent_, List<String> effects, XmlNode data,
                                          string nodeName, ref List<IInfluenceSatelite> satelites)
    {
        // With checkParentNode false, a profile object comes back even without the child, so the
        // SelectSingleNode test decides. A duration that reads as positive infinity adds a
        // permanent satellite. A finite one adds a timed satellite that lasts that many units.
        ActorTimeEffect atr = GetActorTimeEffect(effects, data, nodeName, false);
        if (atr != null && data.SelectSingleNode(nodeName) != null)
        {
            bool infiniteTime = Single.IsPositiveInfinity(atr.duration);
            EffectSatelite es =
                new EffectSatelite(DungeonUtils.LoadFXPrefab(atr.prefabName), atr.dummy, infiniteTime)
                {
                    parent = parent_
                };
            if (infiniteTime)
            {
                ActorAbilityProfile.AddSatelite(es, ref satelites);
            }
            else
            {
                ActorAbilityProfile.AddTimeSatelite(parent_, es, atr.duration, ref satelites);
            }
        }
    }

    public static void AddSFXSatelites(object parent_, XmlNode data,
                                       string nodeName, ref List<IInfluenceSatelite> satelites)
    {
        // Follows the same rule as AddEffectSatelites, but carries a sound id instead of a prefab.
        ActorTimeSFX atsfx = GetActorTimeSFX(data, nodeName, false);
        if (atsfx != null && data.SelectSingleNode(nodeName) != null)
        {
            bool infiniteTime = Single.IsPositiveInfinity(atsfx.duration);
            SFXSatelite ss = new SFXSatelite(atsfx.soundId, infiniteTime)
            {
                parent = parent_
            };

            if (infiniteTime)
            {
                ActorAbilityProfile.AddSatelite(ss, ref satelites);
            }
            else
            {
                ActorAbilityProfile.AddTimeSatelite(parent_, ss, atsfx.duration, ref satelites);
            }
        }
    }

    /// <summary>
    /// Returns null when there is no mod element. Otherwise each mod child is parsed and off-hand
    /// copies are appended to the same list.
    /// </summary>
    public static List<ActorModification> ModList(XmlNode data) 
    {
        var list = GetList(data.SelectSingleNode("mod") as XmlElement);
        AddOffHandModifications(list);
        return list;
    }

    public static int Value(XmlNode data) { return XmlHelper.IntAttribute(data, "v"); }

    public static float Duration(XmlNode data) { return XmlHelper.FloatAttribute(data, "d"); }
    public static float Period(XmlNode data) { return XmlHelper.FloatAttribute(data, "period"); }
    public static float Distance(XmlNode data) { return XmlHelper.FloatOrInfinityAttribute(data, "distance"); }
    public static float Delay(XmlNode data) { return XmlHelper.FloatOrNanAttribute(data, "delay"); }

    public static float Angle(XmlNode data) { return XmlHelper.FloatAttribute(data, "angle"); }
    public static float Width(XmlNode data) { return XmlHelper.FloatAttribute(data, "width"); }

    /// <summary>
    /// Each child becomes one modification: the property from the default enum attribute, the
    /// operator from o and an integer value from v.
    /// </summary>
    public static List<ActorModification> GetList(XmlElement data)
    {
        if (data == null) return null;
        var list = new List<ActorModification>();

        foreach (XmlNode cData in data.ChildNodes)
        {
            var mod = new ActorModification(XmlHelper.EnumAttribute<ActorProperty>(cData),
                XmlHelper.EnumAttribute<ActorOperator>(cData, "o"),
                XmlHelper.IntAttribute(cData, "v"));
            list.Add(mod);
        }
        return list;
    }    

    /// <summary>
    /// Unlike GetList, v is read as a float. Each entry also takes its own timed effect and sound,
    /// read with the element's d as the fallback duration.
    /// </summary>
    public static List<ActorMod> GetActorModList(List<string> effects, XmlElement data)
    {
        if (data == null) return null;
        var list = new List<ActorMod>();

        foreach (XmlNode cData in data.ChildNodes)
        {
            var mod = new ActorModification(XmlHelper.EnumAttribute<ActorProperty>(cData),
                                            XmlHelper.EnumAttribute<ActorOperator>(cData, "o"),
                                            XmlHelper.FloatAttribute(cData, "v"));
            var actorMod = new ActorMod
            {
                am = mod,
                effect = GetActorTimeEffect(effects, cData),
                sfx = GetActorTimeSFX(cData),
                rate = 100
            };

            // Rate stays 100 unless a non-negative value is read, so rate="0" stores 0.
            int rate = XmlHelper.IntOrNegativeAttribute(cData, "rate");
            if (0 <= rate)
            {
                actorMod.rate = rate;
            }            

            // Override is on unless not_override reads exactly 1.
            actorMod.override_ = !(1 == XmlHelper.IntOrNegativeAttribute(cData, "not_override"));
            actorMod.duration = XmlHelper.FloatOrInfinityAttribute(cData, "d");

            list.Add(actorMod);
        }
        return list;
    }

    /// <summary>
    /// Returns null when the child is absent. The prefab is taken from the 1-based i index, and
    /// duration is left unset.
    /// </summary>
    public static ActorTimeEffect GetActorTimeEffectWithoutDuration(List<String> effects, XmlNode node, string attr)
    {
        XmlNode child = node.SelectSingleNode(attr);
        ActorTimeEffect ate = null;
        if (child != null)
        {
            ate = new ActorTimeEffect();
            ate.dummy = XmlHelper.EnumAttribute<DummyMgr.Type>(child, "dummy");
            ate.prefabName = effects[XmlHelper.IntAttribute(child, "i") - 1];
        }

        return ate;
    }

    /// <summary>
    /// Always returns an object, so callers must check for the child themselves. In parent mode,
    /// duration starts from the parent's d, and a child d above zero replaces it. For example,
    /// parent d 5 with child d 2 gives 2, and no child d keeps 5. Otherwise only the child's d is
    /// read, with the infinity-default reader.
    /// </summary>
    public static ActorTimeSFX GetActorTimeSFX(XmlNode node, string attr, bool checkParentNode)
    {
        var atsfx = new ActorTimeSFX();

        if (checkParentNode)
        {
            atsfx.duration = XmlHelper.FloatOrNegativeAttribute(node, "d");
        }

        XmlNode child = node.SelectSingleNode(attr);
        if (child != null)
        {
            atsfx.soundId = XmlHelper.StringAttribute(child, "v");

            if (checkParentNode)
            {
                float newDur = XmlHelper.FloatOrNegativeAttribute(child, "d");
                if (0.0f < newDur)
                {
                    atsfx.duration = newDur;
                }
            }
            else
            {
                atsfx.duration = XmlHelper.FloatOrInfinityAttribute(child, "d");
            }
        }

        return atsfx;
    }

    /// <summary>
    /// Form used per modification element: the sfx child with the element's own d as fallback.
    /// </summary>
    public static ActorTimeSFX GetActorTimeSFX(XmlNode node)
    {
        return GetActorTimeSFX(node, "sfx", true);
    }

    /// <summary>
    /// Follows the same duration rules as GetActorTimeSFX. It also records the dummy and the prefab
    /// name from effects at the 1-based i.
    /// </summary>
    public static ActorTimeEffect GetActorTimeEffect(List<String> effects, XmlNode node, string attr, bool checkParentNode)
    {
        var ate = new ActorTimeEffect();

        if (checkParentNode)
        {
            ate.duration = XmlHelper.FloatOrNegativeAttribute(node, "d");
        }

        XmlNode child = node.SelectSingleNode(attr);
        if (child != null)
        {
            ate.dummy = XmlHelper.EnumAttribute<DummyMgr.Type>(child, "dummy");
            ate.prefabName = effects[XmlHelper.IntAttribute(child, "i") - 1];
            if (checkParentNode)
            {
                float newDur = XmlHelper.FloatOrNegativeAttribute(child, "d");
                if (0.0f < newDur)
                {
                    ate.duration = newDur;
                }
            }
            else
            {
                ate.duration = XmlHelper.FloatOrInfinityAttribute(child, "d");
            }
        }

        return ate;
    }

    /// <summary>
    /// Form used per modification element: the effect child with the element's own d as fallback.
    /// </summary>
    public static ActorTimeEffect GetActorTimeEffect(List<String> effects, XmlNode node)
    {
        return GetActorTimeEffect(effects, node, "effect", true);
    }

    /// <summary>
    /// Copies are gathered in a separate list first, so the list is not changed while ForEach walks
    /// it. For example, two modifications where only one has an off-hand property end as three
    /// entries. A null list is left as is.
    /// </summary>
    public static void AddOffHandModifications(List<ActorModification> modifications)
    {
        if (modifications == null) return;
        var listOffHandModification = new List<ActorModification>();

        modifications.ForEach(m =>
        {
            ActorProperty property = ActorConfCalculator.GetOffHandProperty(m.property_);
            if (property != ActorProperty.UNDEFINED)
                listOffHandModification.Add(new ActorModification(property, m.operator_, m.value_));
        });

        listOffHandModification.ForEach(m => modifications.Add(m));
    }
}

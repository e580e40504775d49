/*
 * Builds and runs a melee attack as a queue of commands. Start checks that the actor can attack
 * and copies the attack and approach profiles from the object pool. It then queues one hand
 * sequence, or two, plus a final OnAttackFinished event. Each hand sequence faces the target,
 * plays the swing, applies the attack in the animation callback, may hand off to a repositioning
 * action, and idles for any time the fire rate leaves over. The pooled profiles belong to this
 * action and are returned to the pool in Release.
 */
using System;
using UnityEngine;

public class ActorActionHit : ActorActionSequence, IActorCastBlock  
{

    private Actor _actor;
    private Actor _target;
    private ActorHitProfile _profile;
    private ActorApproachProfile _approachProfile;

    public ActorActionHit(ActorsResolver resolver, Actor actor, ActorApproachProfile approachProfile): base(resolver)
	{
        _actor = actor;
        // A pooled copy is kept so the caller's profile can be reused. Release deletes this copy.
        _approachProfile = approachProfile == null ? null : ObjectCache.New<ActorApproachProfile>(approachProfile);
	}

    void AddOneHandSequenceWithCallBack(ActorHitProfile profile, ActorHitOneHandProfile oneHandProfile, float timeByFireRate, bool isOffHand)
    {
        // A critical hit swaps in the hand's crit animation profile.
        ActorAnimationProfile animProfile = profile.crit ? oneHandProfile.critAnimProfile : oneHandProfile.animProfile;

        bool slow = profile.slow;

        // With defaultAnimationTime 1 the animation's own time is used, otherwise the fire-rate
        // share. For example, a fire-rate share of 1.5 s with a 1.0 s clip and a non-slow profile
        // gives hitMoment 1.0 and a trailing idle of 0.5 s.
        float len = oneHandProfile.defaultAnimationTime == 1 ? animProfile.time : timeByFireRate;

        AnimationState anim = _actor.GetView().go.animation[animProfile.animationName];
        float hitMoment = len;
        if (!slow && anim.length < len)
            hitMoment = anim.length;

        cmds.Add(new ActorActionLookAtTarget(_resolver, _actor, _actor.GetState().target));
        cmds.Add(new ActionCall(() =>
        {
            if (!string.IsNullOrEmpty(profile.mainHand.attackSoundId))
                SoundManager.PlaySound(profile.mainHand.attackSoundId);
        }));
        cmds.Add(new ActorActionSetAnimationTime(_resolver, _actor, animProfile.animationName, hitMoment));
        // The attack lands in this callback rather than at queue time, so the actor is alive and
        // still has a target when damage is applied.
        cmds.Add(new ActorActionPlayAnimationWithCallBack(_resolver, _actor, animProfile.animationName, hitMoment, number => {
            if (_actor.isAlive && !_actor.GetState().isTargetLost)
            {
                Actor target = _actor.GetState().target;

                // The actor turns only if the current target differs from the one captured in
                // Start and is in reach.
                if (_target != target && _resolver.IsTargetReachableInNotMissZone(_actor, target, _approachProfile))
                {
                    _actor.GetView().LookAt2DPosition(target.GetState().obstacle.position);
                }

                // The shared profile is marked for this hand just before ApplyAttack, because both
                // hand sequences use the same instance.
                profile.isOffHand = isOffHand;
                if (!string.IsNullOrEmpty(profile.mainHand.applySoundId))
                    SoundManager.PlaySound(profile.mainHand.applySoundId);

                _resolver.ApplyAttack(target, _actor, profile, _approachProfile);
            }
        }, 1));
        cmds.Add(new ActionCall(() => {
            if (_actor.isAlive)
            {
                _resolver.abilityResolver.CheckChangedTarget(_actor, _approachProfile);
            }
        }));

        // When a position change is due, the timer is reset first. A valid config then starts a
        // teleport or walk action and terminates this hit action.
        cmds.Add(new ActionCall(() => {
            Actor.State state = _actor.GetState();
            if(state.isAlive && state.readyChangePosition)
            {
                state.resetTimeBeforeChangingPosition();
                if (state.changePositionConf.Validate(state))
                {
                    if(state.changePositionConf.type == ActorApproachProfile.Type.TELEPORT)
                        _resolver.abilityResolver.StartAction(new ActorActionChangePositionTeleport(_resolver, _actor));
                    else
                        _resolver.abilityResolver.StartAction(new ActorActionChangePosition(_resolver, _actor));
                    
                    Terminate();
                }
            }
        }));
        // Slow attacks already spend the whole len in the animation, so no idle is added.
        if (!slow)
        {
            float timeRest = anim.length > len ? 0 : len - anim.length;
            cmds.Add(new ActorActionHitIdle(_resolver, _actor, _target, timeRest, _approachProfile));
        }
    }

    void StartTwoHandsAttack(ActorHitProfile profile)
    {
        // Each hand gets half the fire-rate time, and the off-hand sequence is appended after the
        // main-hand one.
        AddOneHandSequenceWithCallBack(profile, profile.mainHand, profile.timeByFireRate/2, false);
        AddOneHandSequenceWithCallBack(profile, profile.offHand, profile.timeByFireRate/2, true);
    }

    void StartOneHandAttack(ActorHitProfile profile)
    {
        AddOneHandSequenceWithCallBack(profile, profile.mainHand, profile.timeByFireRate, false);
    }

    protected override void Release()
    {
        // Pooled data is freed only in these states; base.Release runs in all cases.
        if (actionState == ActionState.Nothing || actionState == ActionState.Started || actionState == ActionState.Finished )
        {
            if (_approachProfile != null)
                ObjectCache.Delete(_approachProfile);
            if (_profile != null)
                ObjectCache.Delete(_profile);
            
            _approachProfile = null;
            _profile = null;

            _actor = null;
        }
        base.Release();
    }

    public override void Start ()
	{
        
        // If the attack is impossible, the action is started and terminated at once, so nothing is
        // queued.
        if (!_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.attackRate == 0)
        {
            base.Start();
            Terminate();
            return;
        }

        // The target at attack start, compared later in the hit callback and passed to the idle.
        _target = _actor.GetState().target;
           
        AbilityAttackProfile attackProfile = _resolver.PopAttackProfile(_actor, true);

        // The hit profile is copied before the popped attack profile goes back to the pool.
        _profile = ObjectCache.New<ActorHitProfile>(attackProfile.hitProfile);

        _approachProfile = _approachProfile == null ? ObjectCache.New<ActorApproachProfile>(_actor.GetState().approachProfile) : _approachProfile;

        ObjectCache.Delete(attackProfile);
            
        _resolver.PrepareHitProfile(_actor, _profile);

		if(_profile.useOffHand)
		    StartTwoHandsAttack(_profile);
		else 
		    StartOneHandAttack(_profile);

        
        // Queued after all hand sequences, so the event fires once per full attack.
        cmds.Add(new ActionCall(() =>
        {
            LangUtils.InvokeEvent(_resolver.events.OnAttackFinished, _actor);
        }));
           
		base.Start();
	}

    public bool blockAbilityCast  
    {
        get
        {
            // Abilities are blocked only when the profile asks for it (value 1), and never while
            // the trailing idle is the current command.
            return actionState <= ActionState.Finished &&
                     !(cmds[cmdPtr] is ActorActionHitIdle) &&
                      1 == _profile.blockAbilityCast;
        }
    }
}

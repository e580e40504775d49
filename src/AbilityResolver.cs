/*
 * Keeps per-actor registries of abilities, influence satellites (timed or passive effects attached
 * to an actor), parked area-of-effect actions and queued attack profiles, and runs their
 * lifetimes. AddAbility records an ability and routes its button events to the combat input
 * resolver. Handle_Update ticks cooldowns; when one ends, the button is re-enabled, that ability's
 * attack profiles and parked AOEs are dropped, and an auto-cast is tried. ApplyAbility queues
 * attack profiles and starts satellites before the ability emits its action. Satellites and
 * started actions clean up through their finish and terminate handlers, and Release terminates
 * whatever is still running; Start must run first to hook the attack and apply events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilityResolver : ActorAction, IAbilityResolver
{
	/// <summary>
	/// Regular abilities per actor. These are the ones ticked by Handle_Update, auto-cast and
	/// looked up by button. The lookups index this dictionary directly, so an actor with no entry
	/// makes them throw KeyNotFoundException.
	/// </summary>
	private Dictionary<Actor, List<ActorAbilityProfile>>                       _abilities;
	/// <summary>
	/// Abilities reachable only through ApplyCustomAbility by reference id. Handle_Update does not
	/// tick them and auto-cast does not consider them.
	/// </summary>
	private Dictionary<Actor, List<ActorAbilityProfile>>                       _abilitiesForCustomBehaviour;
	/// <summary>
	/// Satellites started without the passive flag. RemoveActorsInfluences clears them.
	/// </summary>
	private Dictionary<Actor, List<IInfluenceSatelite>>                        _actorSatelites;
	/// <summary>
	/// Satellites started with the passive flag. They survive RemoveActorsInfluences and are ended
	/// only by RemoveActor or Release.
	/// </summary>
	private Dictionary<Actor, List<IInfluenceSatelite>>                        _actorPassiveSatelites;
	/// <summary>
	/// AOE actions that had no center when emitted. The whole list for an actor is taken and run as
	/// one sequence on that actor's next attack start.
	/// </summary>
	private Dictionary<Actor, List<ActionWait<AOEStartParams>>>                _actionsAOE;
	/// <summary>
	/// Actions started through StartAction. Each stays here until it finishes or is terminated, so
	/// Release can terminate the rest.
	/// </summary>
	private List<GameAction>                                                   _actionsStarted;
	/// <summary>
	/// Every button shown for an actor, including the empty placeholders from AddEmptyAbility, so
	/// IconsVisible can toggle them together.
	/// </summary>
	private Dictionary<Actor, List<AbilityButton>>                             _abilityButtons;
	/// <summary>
	/// Queued attack profiles per actor. Index 0 is the one PopAttackProfile reads; profiles
	/// carrying an approach profile are inserted there.
	/// </summary>
	private Dictionary<Actor, List<AbilityProfile<AbilityAttackProfile>>>      _attackProfiles;

	public AbilityResolver (ActorsResolver resolver) : base(resolver)
	{
		_abilities						= new Dictionary<Actor, List<ActorAbilityProfile>>();
		_abilitiesForCustomBehaviour	= new Dictionary<Actor, List<ActorAbilityProfile>>();
		_actorSatelites					= new Dictionary<Actor, List<IInfluenceSatelite>>();
		_actorPassiveSatelites			= new Dictionary<Actor, List<IInfluenceSatelite>>();
		_actionsAOE						= new Dictionary<Actor, List<ActionWait<AOEStartParams>>>();
		_actionsStarted					= new List<GameAction>();
		_attackProfiles					= new Dictionary<Actor, List<AbilityProfile<AbilityAttackProfile>>>();
		_abilityButtons					= new Dictionary<Actor, List<AbilityButton>>();
	}

	public ActorAbilityProfile AbilityByUI(Actor actor, AbilityButton ui)
	{
		// Find returns null when no ability uses this button.
		return _abilities[actor].Find(a => a.uiButton == ui);
	}

	public ActorAbilityProfile AbilityByRefId(Actor actor, string refId)
	{
		return _abilities[actor].Find(a => a.reference.id == refId);
	}

	public ActorAbilityProfile CustomAbilityByRefId(Actor actor, string refId)
	{
		return _abilitiesForCustomBehaviour[actor].Find(a => a.reference.id == refId);
	}

	public void AddEmptyAbility(AbilityButton button, Actor actor)
	{
		if (!_abilityButtons.ContainsKey(actor))
		{
			_abilityButtons[actor] = new List<AbilityButton>();
		}
		_abilityButtons[actor].Add(button);
	}

	public void AddAbility(ActorAbilityProfile ability, Actor actor, bool forCustomBehavior)
	{
		if (null != ability.uiButton)
		{
			// The button's release, drag-start and drop events are sent to the CombatInputResolver
			// process, which starts the ability.
			var resolver = _resolver.ctx.processes.Get<CombatInputResolver>();
			ability.uiButton.OnAbilityBtnReleased	+= resolver.Handle_AbilityBtnReleased;
			ability.uiButton.OnAbilityBtnDragStarted	+= resolver.Handle_AbilityBtnDragStarted;
			ability.uiButton.OnAbilityBtnDrop		+= resolver.Handle_AbilityBtnDrop;

			if (!_abilityButtons.ContainsKey(actor))
			{
				_abilityButtons[actor] = new List<AbilityButton>();
			}
			_abilityButtons[actor].Add(ability.uiButton);
		}

		if (forCustomBehavior)
		{
			// The indexer on the next line needs a list for the actor; this call is relied on to
			// create it.
			GenericHelper.ExpandDictionary<Actor, ActorAbilityProfile>(actor, _abilitiesForCustomBehaviour);
			_abilitiesForCustomBehaviour[actor].Add(ability);
		}
		else
		{
			GenericHelper.ExpandDictionary<Actor, ActorAbilityProfile>(actor, _abilities);
			_abilities[actor].Add(ability);
		}
	}

	public void IconsVisible(Actor actor, bool flag)
	{
		// Nothing changes when the actor has no registered buttons or its view has icons disabled.
		if (_abilityButtons.ContainsKey (actor) && actor.GetView().iconsEnabled)
		{
			_abilityButtons[actor].ForEach(abilityButton =>
				abilityButton.visible = flag
			);
		}
	}

	public void ApplyAbility(ActorAbilityProfile ability, Actor actor)
	{
		// A call number of 0 is passed when the caller gives none.
		ApplyAbility(ability, actor, 0);
	}

	public void ApplyAbility(ActorAbilityProfile ability, Actor actor, int callNumber)
	{
		// Dead actors get no profiles, satellites or emitted action.
		if (!actor.isAlive)
		{
			return;
		}

		if (null != ability.attackProfiles)
		{
			// Profiles are queued before EmmitAction, so they are already in place if the emitted
			// action leads to PopAttackProfile.
			PushAttackProfiles(ability.attackProfiles, actor);
		}

		if (null != ability.actorSatelites)
		{
			ability.actorSatelites.ForEach((IInfluenceSatelite s) => StartSateliteForActor(actor, s));
			// Config modifications are committed once, after all of the ability's satellites have
			// started, rather than once per satellite.
			actor.GetState().confMgr.CommitModifications();
		}

		ability.EmmitAction(_resolver, actor, callNumber);
	}

	public void ApplyAbility(ActorAbilityProfile ability)
	{
		// Emits without an owner actor and with call number 1; the alive check, profiles and
		// satellites are all skipped.
		ability.EmmitAction(_resolver, null, 1);
	}

	public void RemoveActorsInfluences(Actor actor)
	{
		_attackProfiles.Remove(actor);
		_actionsAOE.Remove(actor);
		if (_actorSatelites.ContainsKey (actor))
		{
			// The list is copied before terminating because the finish handler can remove entries
			// from the live list while it is being walked.
			List<IInfluenceSatelite> prevSatelites = new List<IInfluenceSatelite>(_actorSatelites[actor]);
			prevSatelites.ForEach (s => (s as ActorAction).Terminate ());
			_actorSatelites.Remove (actor);
		}
	}

	public void RemoveAbility(ActorAbilityProfile ability, Actor actor, bool forCustomBehavior, bool destroy)
	{
		if (destroy)
		{
			// Destroy is optional, so a caller can detach an ability and keep it usable.
			ability.Destroy();
		}

		// Only the list chosen by the flag is searched; an ability registered under the other flag
		// stays.
		if (!forCustomBehavior && _abilities.ContainsKey (actor))
		{
			_abilities[actor].Remove(ability);
		}
		if (forCustomBehavior && _abilitiesForCustomBehaviour.ContainsKey(actor))
		{
			_abilitiesForCustomBehaviour[actor].Remove(ability);
		}
	}

	public void RemoveActor (Actor actor)
	{
		// Icons are hidden before the ability lists are cleared.
		IconsVisible(actor, false);

		if (_abilities.ContainsKey(actor))
		{
			_abilities[actor].ForEach(a => a.Destroy());
			_abilities.Remove(actor);
		}
		if (_abilitiesForCustomBehaviour.ContainsKey(actor))
		{
			_abilitiesForCustomBehaviour[actor].ForEach(a => a.Destroy());
			_abilitiesForCustomBehaviour.Remove(actor);
		}

		List<IInfluenceSatelite> satelitePassive;
		if (_actorPassiveSatelites.TryGetValue(actor, out satelitePassive))
		{
			// Passive satellites are terminated here, while active ones, attack profiles and
			// parked AOEs go through RemoveActorsInfluences.
			List<IInfluenceSatelite> prevSatelites = new List<IInfluenceSatelite>(satelitePassive);
			prevSatelites.ForEach(s => (s as ActorAction).Terminate());
			_actorPassiveSatelites.Remove(actor);
		}

		RemoveActorsInfluences(actor);
	}

	public void SkipFirstCast(Actor actor)
	{
		if (_abilities.ContainsKey(actor))
		{
			_abilities[actor].ForEach(a => {
				// Abilities without the skipFirstCast flag start ready: the cooldown is reset and
				// treated as finished, which re-enables the button and tries an auto-cast.
				// Abilities with the flag start a full cooldown instead.
				if (!a.skipFirstCast)
				{
					a.ResetCoolDown();
					Handle_AbilityCoolDownFinished(actor, a);
				}
				else
				{
					a.ApplyCoolDown(_resolver, actor);
				}
			});
		}
	}

	private void StartSatelites(IList<Actor> targets, List<IInfluenceSatelite> satelites)
	{
		foreach (Actor target in targets)
		{
			satelites.ForEach(s => StartSateliteForActor(target, s));
		}
	}

	public void StartSateliteForActor(Actor actor, IInfluenceSatelite satelite)
	{
		StartSateliteForActor(actor, satelite, false);
	}

	/// <summary>
	/// The satellite passed in is a template that is never started. If an equal satellite exists
	/// and is stackable, it is stacked and nothing new starts. If it is not stackable, it is
	/// removed from the list, terminated and replaced by a fresh copy, so a repeated effect
	/// restarts rather than doubling. With no match, a copy is started.
	/// </summary>
	public void StartSateliteForActor(Actor actor, IInfluenceSatelite satelite, bool passive)
	{
		satelite.actor = actor;
		var dictionary = passive ? _actorPassiveSatelites : _actorSatelites;
		// With expand set, FindTheSame also makes sure the actor has a list, which the Add below
		// depends on.
		IInfluenceSatelite the_same_element = FindTheSame(actor, satelite, dictionary, true);

		TryStack(actor, the_same_element, dictionary);
		// TryStack has already taken the old element out of the list, so the finish handler that
		// Terminate triggers finds nothing left to remove.
		if (the_same_element != null && !the_same_element.IsStackable)
		{
			(the_same_element as ActorAction).Terminate();
		}

		if(the_same_element == null || !the_same_element.IsStackable)
		{
			var source = satelite.MakeTheSame () as IInfluenceSatelite;
			var action = source as ActorAction;
			source.actor = actor;
			dictionary[actor].Add (source);
			action.resolver = _resolver;
			// Finish and terminate share one handler, which removes the satellite from the
			// registries.
			action.OnFinish += Handle_ActorSateliteFinish;
			action.OnTerminate += Handle_ActorSateliteFinish;
			action.Start ();
		}
	}

	private void PushAttackProfiles(List<AbilityProfile<AbilityAttackProfile>> abProfiles, Actor actor)
	{
		for (int i = 0; i < abProfiles.Count; ++i)
		{
			// Profiles that carry an approach profile go to the front of the queue; all others go
			// to the back.
			PushProfile(abProfiles[i], _attackProfiles, actor, null != abProfiles[i].profile.approachProfile);
		}
	}

	/// <summary>
	/// With forHit true, the front profile is spent and returned. With forHit false, it is only
	/// peeked, and it is returned only if it carries an approach profile. For example, with
	/// [A(approach), B] in the queue, a non-hit call returns A and leaves the queue unchanged.
	/// </summary>
	public AbilityAttackProfile PopAttackProfile(Actor actor, bool forHit)
	{
		var last_profile = LastProfile(_attackProfiles, actor);
		if (last_profile == null) 
		{
			return null;
		}

		if (forHit)
		{
			// PopProfile removes the front entry only when Spend reports it used up, so a
			// multi-use profile is returned again on later hits.
			return PopProfile<AbilityAttackProfile>(_attackProfiles, actor);
		}
		else
		{
			if (last_profile.approachProfile != null)
			{
				return last_profile;
			}
			return null;
		}
	}

	public void AddAOE(Actor owner, ActionWait<AOEStartParams> aoe)
	{
		if (!_actionsAOE.ContainsKey(owner))
		{
			_actionsAOE[owner] = new List<ActionWait<AOEStartParams>>();
		}

		// Parked entries wait here until the next attack start, or until their parent ability's
		// cooldown ends.
		_actionsAOE[owner].Add(aoe);
	}

	private ActorAbilityProfile PrepareAbility(Actor actor, AbilityButton ui)
	{
		if (null != actor)
		{
			ActorAbilityProfile abilityProfile		= AbilityByUI(actor, ui);
			// The position is marked stale here; only the drop path sets a fresh one.
			abilityProfile.positionActual			= false;

			return abilityProfile;
		}
		return null;
	}

	public void StartAbility(Actor actor, ActorAbilityProfile abilityProfile)
	{
		// Cooldown and button deactivation happen only when the autopilot accepts the ability, so
		// a refused start costs nothing.
		bool success = actor.GetAutopilot().StartAbility(abilityProfile);
		if(success)
		{
			abilityProfile.ApplyCoolDown(_resolver, actor);

			if (null != abilityProfile.uiButton)
			{
				abilityProfile.uiButton.buttonActive = false;
			}
		}
	}

	private void StartAbilityWithEffect(Actor actor, ActorAbilityProfile abilityProfile)
	{
		StartAbility(actor, abilityProfile);
	}

	private void StartAbility(AbilityButton ui, Vector3 position)
	{
		Actor actor							= _resolver.ActorById(ui.id);
		ActorAbilityProfile abilityProfile	= PrepareAbility(actor, ui);

		// Listeners get the drop position as an argument before it is stored on the profile.
		LangUtils.InvokeEvent(_resolver.events.OnAbilityDrop, actor, abilityProfile, position);

		// The drop point is stored and flagged actual so the emitted action can use it instead of
		// picking a center itself.
		abilityProfile.position				= position;
		abilityProfile.positionActual		= true;

		StartAbilityWithEffect(actor, abilityProfile);
	}

	private void StartAbility(AbilityButton ui)
	{
		Actor actor							= _resolver.ActorById(ui.id);
		ActorAbilityProfile abilityProfile	= PrepareAbility(actor, ui);

		LangUtils.InvokeEvent(_resolver.events.OnAbilityReleased, actor, abilityProfile);

		// A release without a drag has no target point, so the position is flagged not actual.
		abilityProfile.positionActual		= false;

		StartAbilityWithEffect(actor, abilityProfile);
	}

	public void TryChangeAttakerHp(
	    Actor actor,
	    Actor target,
	    float realDeltaHp, 
	    float deltaHpFirstType,
	    float deltaHpSecondType,
	    ActorHitProfile profile
	    )
	{
		if (actor.isAlive)
		{
			var oneHandProfile = profile.currentOneHandProfile;
			Actor.State act_state = actor.GetState();
			Actor.State target_state = target.GetState();
			// The HP is taken before the vampirism heal, so the injured check below compares net
			// change. For example, a 100 HP attacker that heals 5 and takes 8 reflected ends at 97
			// and counts as injured; one that heals 10 and takes 8 does not.
			float prev_hp = act_state.hp;

			if (0 < realDeltaHp && 0 < act_state.conf.vampirism)
			{
				// Vampirism is a percentage of the damage dealt. For example, 200 damage at 10
				// gives ChangeHp a value of RoundToInt(200 * 10 / 100) = 20.
				_resolver.ChangeHp(actor, Mathf.RoundToInt(realDeltaHp * act_state.conf.vampirism / 100), false, true);
			}

			float deltaHp = 0;

			// Reflection hands a percentage of each damage type back to the attacker, passed
			// through the attacker's own defence for that type; the per-type changes are negative, so
			// dividing by -100 gives the amount to take off, e.g. -50 with reflection 20 gives 10.
			if (0 < realDeltaHp && 0 < target_state.conf.damageReflection)
			{
				deltaHp -= _resolver.GetDeltaHpAccordingDefence(
					deltaHpFirstType * target_state.conf.damageReflection / -100.0f,
					_resolver.GetDefence(act_state, oneHandProfile.mainDamageType),
					act_state.conf.damageReduction,
					act_state.conf.amplifyDamage
				);
				deltaHp -= _resolver.GetDeltaHpAccordingDefence(
				    deltaHpSecondType *  target_state.conf.damageReflection / -100.0f,
					_resolver.GetDefence(act_state, oneHandProfile.secondDamageType),
				    act_state.conf.damageReduction,
				    act_state.conf.amplifyDamage
				);
			}

			// Thorns are a flat amount, taken even when no damage was dealt.
			if (0.0f < target_state.conf.thorns)
			{
				deltaHp -= target_state.conf.thorns;
			}

			// Не учитываем вампиризм на тернах и отражение, т.к. мы можем их реализовать как спеллы.

			if (deltaHp < 0)
			{
				// Only a net loss is applied; deltaHp only ever decreases from zero, so the check
				// skips the zero case.
				_resolver.ChangeHp(actor, Mathf.RoundToInt(deltaHp), false, true);
			}

			// Killed takes precedence; injured is raised only when the attacker survives and ended
			// below its starting HP.
			if (actor.GetState().hp <= 0)
			{
				LangUtils.InvokeEvent(_resolver.events.OnActorKilled, actor);
			}
			else if (prev_hp > actor.GetState().hp)
			{
				LangUtils.InvokeEvent(_resolver.events.OnActorInjuredByAbility, actor);
			}
		}
	}

	public void TryShake(ActorHitProfile profile)
	{
		Shake(profile.currentOneHandProfile.shake);
	}

	public void Shake(ActorShakeProfile shake)
	{
		// A null shake profile does nothing.
		if (null != shake)
		{
			CamShaker.ShakeIfExist(shake.magnitude, shake.duration);
		}
	}

	public void CheckChangedTarget (Actor actor, ActorApproachProfile approachProfile)
	{
		if (approachProfile != null && approachProfile.changeTargetProfile != null)
		{
			// Unless the change is locked, the ability attack target is cleared.
			if (!approachProfile.changeTargetProfile.lock_)
			{
				_resolver.statistics.SetTargetForAbilityAttack (null, actor);
			}
			if (approachProfile.changeTargetProfile.resetAggroListThen)
			{
				_resolver.statistics.RemoveAttackers (actor);
			}
		}
	}

	private List<Actor> GetTargetsExceptCurrent (Actor actor)
	{
		// The resolver's target list is copied so removing the current target does not alter it.
		List<Actor> targets = new List<Actor> (_resolver.Targets (actor));
		if (actor.GetState ().target != null)
		{
			targets.Remove (actor.GetState ().target);
		}
		return targets;
	}

	public void TryChangeTarget (Actor actor, ActorApproachProfile approachProfile)
	{
		if (approachProfile != null && approachProfile.changeTargetProfile != null)
		{
			// The aggro list is cleared before a new target is chosen, so the default branch's
			// CheckAggroList sees the cleared list.
			if (approachProfile.changeTargetProfile.resetAggroList)
			{
				_resolver.statistics.RemoveAttackers (actor);
			}

			Actor target = null;
			if (approachProfile.changeTargetProfile.type == ActorChangeTargetProfile.Type.RANDOM)
			{
				var targets = GetTargetsExceptCurrent (actor);
				if (0 < targets.Count)
				{
					target = RandomUtils.GetElement (targets);
				}
			}
			else if (approachProfile.changeTargetProfile.type == ActorChangeTargetProfile.Type.RANDOM_OLDEST)
			{
				// Targets the actor has not yet hit are preferred. With targets A, B, C and
				// victims A, B, the choice is C. If every target is a victim, the first victim is
				// chosen. The current target is not excluded here.
				var targets = new List<Actor>(_resolver.Targets (actor));
				var victims = _resolver.statistics.GetVictims (actor);
				victims.ForEach (v => targets.Remove (v));
				if (0 < targets.Count)
				{
					target = RandomUtils.GetElement (targets);
				}
				else if (0 < victims.Count)
				{
					target = victims[0];
				}
			}
			else if (approachProfile.changeTargetProfile.type == ActorChangeTargetProfile.Type.FURTHEST)
			{
				var targets = GetTargetsExceptCurrent (actor);
				if (0 < targets.Count)
				{
					// A linear scan for the largest distance; on a tie the earlier target is kept.
					target = targets[0];
					float max_distance = _resolver.Distance (actor, target);

					for (int i = 1; i < targets.Count; i++)
					{
						var actor_distance = _resolver.Distance(actor, targets[i]);
						if (actor_distance > max_distance)
						{
							max_distance = actor_distance;
							target = targets[i];
						}
					}
				}
			}
			else
			{
				target = _resolver.CheckAggroList (actor);
			}

			// When no target is found, the current target and statistics are left as they are.
			if (target != null)
			{
				_resolver.statistics.SetTargetForAbilityAttack (target, actor);
				actor.GetState ().target = target;
			}
		}
	}

	public void TryAddSatelite(Actor target, List<IInfluenceSatelite> satelites)
	{
		TryAddSatelite(target, satelites, false);
	}

	public void TryAddSatelite(Actor target, List<IInfluenceSatelite> satelites, bool passive)
	{
		// Actors still moving into the visible area receive only passive satellites.
		if (null != satelites && (passive || !target.GetState().movingToVisibleArea))
		{
			satelites.ForEach(s =>
			{
				ActorTimeSatelite sateliteTime = s as ActorTimeSatelite;
				// Timed satellites are applied only if their rate roll succeeds; all other
				// satellites are always applied.
				if (null == sateliteTime || RandomUtils.RaffleOff(sateliteTime.rate))
				{
					StartSateliteForActor(target, s, passive);
				}
			});
		}
	}

	public void Dot(Actor actor, Actor target, ActorDotProfile dot, bool passive)
	{
		// Passive damage-over-time effects are permanent, with no duration wrapper, and ignore the
		// moving-into-view check. Active ones are wrapped in a timed satellite that lasts
		// dot.duration.
		if (passive)
		{
			if (null != dot)
			{
				var action = new PermanentActionSatelite()
				{
					period = dot.period,
					doDelegate = new PermanentActionDot(actor, dot)
				};
				StartSateliteForActor(target, action, true);

				if (dot.effect != null)
				{
					EffectSatelite satelite = new EffectSatelite(DungeonUtils.LoadFXPrefab(dot.effect.prefabName), dot.effect.dummy);
					StartSateliteForActor(target, satelite, true);
				}
			}
		}
		else
		{
			Actor.State targetState = target.GetState();
			if (null != dot && !targetState.movingToVisibleArea)
			{
				var action = new PermanentActionSatelite()
				{
					period = dot.period,
					doDelegate = new PermanentActionDot(actor, dot)
				};
				StartSateliteForActor(target, new ActorTimeSatelite(action, dot.duration));

				if (dot.effect != null)
				{
					EffectSatelite effect = new EffectSatelite(DungeonUtils.LoadFXPrefab(dot.effect.prefabName), dot.effect.dummy);
					StartSateliteForActor(target, new ActorTimeSatelite(effect, dot.duration));
				}
			}
		}
	}

	public void TurnToEvil(Actor target, ActorTurnToEvilProfile turnToEvil)
	{
		Actor.State targetState = target.GetState ();

		// An actor already off its original team is left alone, so a converted actor is not
		// converted again.
		if(targetState.team != targetState.originTeam)
		{
			return;
		}

		// The rate roll comes before the immunity check, so the immune text shows only on a
		// successful roll.
		if (null != turnToEvil && !targetState.movingToVisibleArea && RandomUtils.RaffleOff(turnToEvil.rate))
		{
			// Heroes cannot be turned while fewer than two heroes remain in the resolver's hero
			// list.
			if (targetState.immunity.forTurnToEvil || (targetState.team == Team.HEROES && 2 > _resolver.allHeroes.Count))
			{
				_resolver.ShowActorInfo(target, ActorsResolver.TextType.IMMUNE);
			}
			else
			{
				StartSateliteForActor(target, new ActorTimeSatelite(new ActorSateliteTurnToEvil(), turnToEvil.duration));
			}
		}
	}

	public void TurnToBack(Actor target)
	{
		// A null parent means timed turn-to-evil satellites are ended whatever ability started
		// them.
		RemoveAllTimeSatelites<ActorSateliteTurnToEvil>(target, null);
	}

	public void KnockBack(Vector2 center, Actor actor, Actor target, ActorKnockBackProfile knockBack)
	{
		if (null != knockBack && !target.GetState().movingToVisibleArea && RandomUtils.RaffleOff(knockBack.rate))
		{
			// An ignoreImmune value of 1 bypasses the knock-back immunity.
			if(knockBack.ignoreImmune != 1 && target.GetState().immunity.forKnockBack)
			{
				_resolver.ShowActorInfo(target, ActorsResolver.TextType.IMMUNE);
			}
			else
			{
				Vector2 d = target.GetState().obstacle.position - center;
				// When the target sits on the center (squared distance under 0.001, about 0.03
				// units), the push direction is taken from attacker to target instead. Without an
				// attacker, the near-zero vector is kept.
				if (d.sqrMagnitude < 0.001 && actor != null)
				{
					d = target.GetState().obstacle.position - actor.GetState().obstacle.position;
				}
				StartSateliteForActor(target, new ActorSateliteKnockBack(actor, d, knockBack));
			}
		}
	}

	public ActorFX StartStunEffect(Actor actor, ActorStunProfile profile)
	{
		ActorFX eff = null;
		// With the effect switched off, null is returned. Otherwise the returned effect belongs to
		// the caller.
		if (profile.withEffect != ActorStunProfile.OnOff.OFF)
		{
			// When the profile has no custom effect, the effect is attached to the TOP dummy.
			DummyMgr.Type dummy = profile.effect != null ? profile.effect.dummy : DummyMgr.Type.TOP;
			string prefabName = string.Empty;
			if(profile.effect != null)
			{
				prefabName = profile.effect.prefabName;
			}
			else
			{
				// Only stun and fear have global fallback prefabs. Other stun types without a
				// custom effect get an empty name and no effect.
				switch (profile.type)
				{
				case ActorStunProfile.Type.STUN:	prefabName = _resolver.ctx.app.conf.globalEffects.stunEffectName;	break;
				case ActorStunProfile.Type.FEAR:	prefabName = _resolver.ctx.app.conf.globalEffects.fearEffectName;	break;
				}
			}
			if (!string.IsNullOrEmpty(prefabName))
			{
				eff = new ActorFX(DungeonUtils.LoadFXPrefab (prefabName));
				eff.Start(actor.GetView().dummies.Get(dummy).gameObject);
			}
		}
		return eff;
	}

	public void Stun(Actor target, ActorStunProfile stunProfile)
	{
		// The null check guards the rate roll; the roll is made before the moving-into-view check.
		bool success = null != stunProfile && RandomUtils.RaffleOff(stunProfile.rate) && !target.GetState().movingToVisibleArea;
		if (success)
		{
			// Each stun type has its own immunity flag. A type not listed here is never blocked.
			if ((stunProfile.type == ActorStunProfile.Type.STUN && target.GetState().immunity.forStun) ||
				(stunProfile.type == ActorStunProfile.Type.FEAR && target.GetState().immunity.forFear) ||
				(stunProfile.type == ActorStunProfile.Type.KNOCKUP && target.GetState().immunity.forKnockUp) ||
				(stunProfile.type == ActorStunProfile.Type.SLEEP && target.GetState().immunity.forSleep))
			{
				_resolver.ShowActorInfo(target, ActorsResolver.TextType.IMMUNE);
			}
			else
			{
				target.GetAutopilot().Stun(stunProfile);
			}
		}
	}

	public void Taunt(Actor actor, Actor target)
	{
		// The taunter joins the target's aggro list even when the target is immune or excluded
		// below.
		_resolver.AddTauntAttacker(target, actor);
		Actor.State targetState = target.GetState();
		if (!targetState.underResolverControl && !targetState.isControllable && !targetState.healer && !targetState.movingToVisibleArea)
		{
			if(targetState.immunity.forTaunt)
			{
				_resolver.ShowActorInfo(target, ActorsResolver.TextType.IMMUNE);
			}
			else
			{
				// The target attacks whatever CheckAggroList returns, which need not be the
				// taunter.
				target.GetAutopilot().Attack(_resolver.CheckAggroList(target));
			}
		}
	}

	public void Handle_Update()
	{
		foreach (var elem in _abilities)
		{
			// Cooldowns of actors without an available autopilot are not advanced.
			if(elem.Key.GetState().autopilotAvailable)
			{
				elem.Value.ForEach(a => {
					// A true result from Update is treated as the end of the cooldown.
					if (a.Update (_resolver))
					{
						Handle_AbilityCoolDownFinished (elem.Key, a);
					}
				});
			}
		}
	}

	private void Handle_AttackStarted(Actor actor, Actor target)
	{
		// Every AOE parked for the attacker runs at the target's position, facing the attacker's
		// forward direction.
		ApplyAction<AOEStartParams>(actor, new AOEStartParams(target.GetView().position, actor.GetView().forward2D), _actionsAOE);
	}

	public void Handle_ApplyAbility(Actor actor, ActorAbilityProfile ability)
	{
		ability.IncreaseCounter();
	}

	private void Handle_ActionFinish(GameAction action)
	{
		// Both subscriptions are removed so the handler runs only once, whichever event fires.
		action.OnFinish -= Handle_ActionFinish;
		action.OnTerminate -= Handle_ActionFinish;

		_actionsStarted.Remove(action);
	}

	private void Handle_ActorSateliteFinish(GameAction action)
	{
		action.OnFinish -= Handle_ActorSateliteFinish;
		action.OnTerminate -= Handle_ActorSateliteFinish;

		ActorTimeSatelite sateliteTime = action as ActorTimeSatelite;
		List<IInfluenceSatelite> satelites;

		// Only timed satellites are removed here. Both registries are tried because the action
		// does not record which one holds it.
		if (null != sateliteTime && _actorSatelites.TryGetValue(sateliteTime.actor, out satelites))
		{
			satelites.Remove(sateliteTime);
		}

		if (null != sateliteTime && _actorPassiveSatelites.TryGetValue(sateliteTime.actor, out satelites))
		{
			satelites.Remove(sateliteTime);
		}
	}

	public void ChangeCooldownCastAbilities (Actor actor, float cooldownReduction)
	{
		List<ActorAbilityProfile> profiles;
		if (_abilities.TryGetValue (actor, out profiles))
		{
			foreach(var a in profiles)
			{
				// The reduction is applied to the reference cooldown, so repeated calls do not
				// compound, with a 2-second floor. For example, 10 - 3 gives 7, and 4 - 3 gives 2.
				a.cooldownSec = Mathf.Max (a.reference.cooldown - cooldownReduction, 2);
			}
		}
	}

	public bool TryAutoCastAbilities(Actor actor)
	{
		// Actors that started on the hero team are never auto-cast, even after changing team.
		if (actor.GetState().originTeam == Team.HEROES)
		{
			return false;
		}
		// The event is raised before the abilities are checked, even when the actor has none.
		LangUtils.InvokeEvent(_resolver.events.OnTimeToCast, actor);
		List<ActorAbilityProfile> profiles;
		if (_abilities.TryGetValue(actor, out profiles))
		{
			foreach (var ability in profiles)
			{
				// Abilities are tried in registration order, and the first successful cast ends
				// the pass.
				if (TryAutoCastAbility(actor, ability))
					return true;
			}
		}
		return false;
	}

	private bool TryAutoCastAbility(Actor actor, ActorAbilityProfile ability)
	{
		// Auto-cast needs a non-controllable actor, an auto-cast ability that is available, and an
		// HP share at or below the ability's threshold.
		if (!actor.GetState().isControllable && ability.autoCast && ability.available && actor.GetState().partHp <= ability.hpPart)
		{
			if (actor.GetState().autopilotAvailable)
			{
				if (!actor.GetAutopilot().StartAbility(ability))
				{
					// A refused or blocked cast gets only the small cooldown, so it is retried
					// sooner than after a full cooldown.
					ability.ApplySmallCoolDown();
				}
				else
				{
					ability.ApplyCoolDown(_resolver, actor);
					return true;
				}
			}
			else
			{
				ability.ApplySmallCoolDown();
			}
		}
		return false;
	}

	private void Handle_AbilityCoolDownFinished(Actor actor, ActorAbilityProfile ability)
	{
		if (null != ability.uiButton)
		{
			ability.uiButton.buttonActive = true;
		}

		if (null != ability.attackProfiles)
		{
			// Profiles this ability queued are dropped for every actor, not only the caster.
			RemoveAbilityProfiles (_attackProfiles, ability);
		}

		if (_actionsAOE.ContainsKey (actor))
		{
			// Parked AOEs match through the parent set in Emmit, so an AOE that never found a
			// center is dropped when its ability comes off cooldown.
			_actionsAOE[actor].RemoveAll (a => a.parent == ability);
		}

		TryAutoCastAbility (actor, ability);
	}

	public void Handle_AbilityBtnReleased(AbilityButton ui)
	{
		StartAbility(ui);
	}

	public void Handle_AbilityBtnDrop(AbilityButton ui, Vector3 position)
	{
		StartAbility(ui, position);
	}

	public void Handle_AbilityBtnDragStarted(AbilityButton ui)
	{
		// AbilityByUI throws if the actor has no ability list; a button with no matching ability
		// just shows no marker.
		ActorAbilityProfile profile = AbilityByUI (_resolver.ActorById (ui.id), ui);
		if(profile != null && profile.dragProfile != null)
		{
			ui.SetMarkerParameters (profile.dragProfile.dragPrefab, profile.dragProfile.radius);
		}
	}

	public bool ApplyCustomAbility(Actor actor, string refId)
	{
		// Only custom-behaviour abilities are searched. No cooldown is applied, and the result is
		// the autopilot's answer.
		if (actor.isAlive && actor.GetState().autopilotAvailable)
		{
			ActorAbilityProfile profile = CustomAbilityByRefId(actor, refId);
			if(profile != null)
			{
				return actor.GetAutopilot().StartAbility(profile);
			}
		}
		return false;
	}

	private T FindTheSame<T>(
	    Actor                         actor,
	    T                             influence,
	    Dictionary<Actor, List<T>>    influences,
	    bool                          expand
	    ) where T : IInfluence
	{
		// With expand set, the actor always ends up with a list; otherwise a missing actor returns
		// the default value without changing the dictionary.
		if (expand)
		{
			GenericHelper.ExpandDictionary<Actor, T>(actor, influences);
		}
		else
		{
			if (!influences.ContainsKey (actor))
			{
				return default(T);
			}
		}
		return influences[actor].Find (a => a.IsTheSame (influence));
	}

	private void TryStack<T>(
	    Actor                         actor,
	    T                             influence,
	    Dictionary<Actor, List<T>>    influences
	    ) where T : IInfluence
	{
		// A stackable match absorbs the new instance. A non-stackable match is taken out of the
		// list so the caller can replace it.
		if (null != influence)
		{
			if (influence.IsStackable)
			{
				influence.Stack ();
			}
			else
			{
				influences[actor].Remove(influence);
			}
		}
	}

	private void ApplyAction<T>(
	    Actor                              actor,
	    T                                  param,
	    Dictionary<Actor, List<ActionWait<T>>>    actions
	    )
	{
		if (actions.ContainsKey (actor))
		{
			// The list is removed from the dictionary before the sequence starts, so AOEs parked
			// during the run go into a fresh queue for the next attack.
			List<ActionWait<T>> actionsInSequence = actions[actor];
			actions.Remove(actor);
			StartAction(new ActionWaitSequence<T>(_resolver, actionsInSequence), param);
		}
	}

	public void StartAction(GameAction action)
	{
		// The handlers are attached before Start so a finish or termination raised during Start is
		// still caught.
		action.OnFinish += Handle_ActionFinish;
		action.OnTerminate += Handle_ActionFinish;
		action.Start();

		_actionsStarted.Add(action);
	}

	public void StartAction<T>(ActionWait<T> action, T param)
	{
		action.OnFinish += Handle_ActionFinish;
		action.OnTerminate += Handle_ActionFinish;
		action.Start(param);

		_actionsStarted.Add(action);
	}

	private N PopProfile<N>(Dictionary<Actor, List<AbilityProfile<N>>> profiles, Actor actor) where N : class
	{
		AbilityProfile<N> profile = null;
		if (profiles.ContainsKey(actor) && 0 != profiles[actor].Count)
		{
			profile = profiles[actor][0];
			// Spend decides whether the entry is used up; until then it stays at the front and
			// keeps being returned.
			if (profile.Spend())
			{
				profiles[actor].RemoveAt(0);
			}
		}
		return (null != profile) ? profile.profile : null;
	}

	private N LastProfile<N>(Dictionary<Actor, List<AbilityProfile<N>>> profiles, Actor actor) where N : class
	{
		AbilityProfile<N> profile = null;
		if (profiles.ContainsKey(actor) && 0 != profiles[actor].Count)
		{
			// Reads the same front entry that PopProfile spends, without consuming it.
			profile = profiles[actor][0];
		}
		return (null != profile) ? profile.profile : null;
	}

	private void PushProfile<N>(
	    AbilityProfile<N>                    profile,
	    Dictionary<Actor, List<AbilityProfile<N>>>    profiles,
	    Actor                                actor,
	    bool                                 onTop
	    ) where N : class
	{
		AbilityProfile<N> the_same_element = FindTheSame(actor, profile, profiles, true);

		TryStack(actor, the_same_element, profiles);
		// With no match or a non-stackable match, a fresh copy is queued. A stackable match has
		// already been stacked and is moved to the front or back instead, so a re-applied profile
		// can jump the queue. For example, stacking B in [A, B] with onTop set gives [B, A].
		if (the_same_element == null || !the_same_element.IsStackable)
		{
			AbilityProfile<N> source = profile.MakeTheSame () as AbilityProfile<N>;
			if (onTop)
			{
				profiles[actor].Insert(0, source);
			}
			else
			{
				profiles[actor].Add(source);
			}
		}
		else if (the_same_element != null)
		{
			profiles[actor].Remove(the_same_element);
			if (onTop)
			{
				profiles[actor].Insert(0, the_same_element);
			}
			else
			{
				profiles[actor].Add(the_same_element);
			}
		}
	}

	public void RemoveAllSatelites<T>(Actor actor)
	{
		if (_actorSatelites.ContainsKey(actor))
		{
			// Terminating inside the loop can change the live list, so a copy is walked.
			List<IInfluenceSatelite> src = new List<IInfluenceSatelite>(_actorSatelites[actor]);
			src.ForEach(s =>
			    {
				    if (s is T)
					{
						(s as ActorAction).Terminate();
					}
			    });
		}
	}

	public void RemoveAllTimeSatelites<T>(Actor actor, ActorAbilityProfile parent)
	{
		if (_actorSatelites.ContainsKey(actor))
		{
			List<IInfluenceSatelite> src = new List<IInfluenceSatelite>(_actorSatelites[actor]);
			src.ForEach(s =>
			    {
				    ActorTimeSatelite sTime = s as ActorTimeSatelite;
				    // Matches on the type of the command wrapped in the timed satellite, not on
				    // the satellite's own type.
				    if (null != sTime && sTime.cmd != null && sTime.cmd is T)
				    {
					    if (parent == null || sTime.parent == parent)
					    {
						    (s as ActorAction).Terminate();
					    }
					}
			    });
		}
	}

	private static void RemoveAbilityProfiles<T>(Dictionary<Actor, List<AbilityProfile<T>>> profiles, ActorAbilityProfile ability) where T : class
	{
		foreach (var elem in profiles)
		{
			elem.Value.RemoveAll (p => p.parent == ability);
		}
	}

	public override void Start()
	{
		// These hooks connect attack starts to parked AOEs and ability applications to ability
		// counters; Release removes them.
		_resolver.events.OnAttackStarted	+= Handle_AttackStarted;
		_resolver.events.OnApplyAbility		+= Handle_ApplyAbility;
		base.Start();
	}

	private void ClearSatelites(Dictionary<Actor, List<IInfluenceSatelite>> satelites)
	{
		foreach (var elem in satelites)
		{
			// Each list is copied because terminating a satellite can remove it from that list.
			List<IInfluenceSatelite> src = new List<IInfluenceSatelite>(elem.Value);
			src.ForEach(s => (s as ActorAction).Terminate());
		}
		satelites.Clear();
	}

	protected override void Release()
	{
		// Actions are terminated from a copy because each termination removes its action from
		// _actionsStarted.
		List<GameAction> actions = new List<GameAction>(_actionsStarted);
		actions.ForEach(a => a.Terminate());
		_actionsStarted.Clear();

		ClearSatelites(_actorSatelites);
		ClearSatelites(_actorPassiveSatelites);

		foreach (var elem in _abilities)
		{
			elem.Value.ForEach(a => a.Destroy());
		}
		_abilities.Clear();

		_resolver.events.OnAttackStarted	-= Handle_AttackStarted;
		_resolver.events.OnApplyAbility		-= Handle_ApplyAbility;
		base.Release();
	}

	public static float GetRadiusDragEffect(double radius)
	{
		// An infinite radius is drawn as 15 units; any other value is narrowed to float.
		return double.IsPositiveInfinity(radius) ? 15 : (float)radius;
	}

	public static Vector3? GetAOECenter(
	    ActorsResolver         resolver,
	    Actor                  actor,
	    ActorTargets        targets,
	    ActorAOEProfile    profile)
	{
		// Returns null when no suitable center exists: no targets, a lost target, or a selection
		// type not handled below.
		if(profile.centerSelectionType == ActorAOECenterSelection.RANDOM_TARGET)
		{
			IList<Actor> targetActors = resolver.Targets(actor.GetState().team, targets);
			if (0 < targetActors.Count)
			{
				int i = UnityEngine.Random.Range(0, targetActors.Count);
				Actor target = targetActors[i];
				return target.GetView().position;
			}
		}
		else if (profile.centerSelectionType == ActorAOECenterSelection.SELF_POSITION 
			  || profile.centerSelectionType == ActorAOECenterSelection.SELF_POSITION_STICKY)
		{
			return actor.GetView().position;
		}
		else if (profile.centerSelectionType == ActorAOECenterSelection.TARGET_POSITION)
		{
			if (!actor.GetState().isTargetLost)
			{
				return actor.GetState().target.GetView().position;
			}
		}
		else if (profile.centerSelectionType == ActorAOECenterSelection.SCREEN_CENTER)
		{
			// Integer division, so an odd screen width or height rounds the center down by half a
			// pixel before the ray hits the ground.
			Vector3 screen_center = new Vector2 (Screen.width / 2, Screen.height / 2);
			return CombatInputResolver.Screen2Ground3D (screen_center);
		}
		else if (profile.centerSelectionType == ActorAOECenterSelection.RANDOM)
		{
			// The pathfinding process supplies a 2D position, and the actor's view turns it into a
			// 3D position.
			var dungeonPathfinding = resolver.ctx.processes.Get<DungeonPathfindingResolver>();
			var pos = dungeonPathfinding.FindAnyPositionForAOECenter(actor);
			return actor.GetView().GetPositionByPosition2D(pos);
		}
		else if (profile.centerSelectionType == ActorAOECenterSelection.ORDERED_POSITION)
		{
			var dungeonPathfinding = resolver.ctx.processes.Get<DungeonPathfindingResolver>();
			var pos = dungeonPathfinding.FindOrderedPositionForAOECenter(actor);
			return actor.GetView().GetPositionByPosition2D(pos);
		}
		else if (profile.centerSelectionType == ActorAOECenterSelection.POSITION_BY_NUMBER)
		{
			var dungeonPathfinding = resolver.ctx.processes.Get<DungeonPathfindingResolver>();
			var pos = dungeonPathfinding.FindPositionByNumberForAOECenter(actor, profile.centerNumber);
			return actor.GetView().GetPositionByPosition2D(pos);
		}
		return null;
	}

	public static Vector2 GetAOEDirection(
	    ActorsResolver              resolver,
	    Actor                       actor,
	    ActorTargets             targets,
	    ActorAOEDirectionSelection  directionSelectionType,
	    Vector3                     center)
	{
		// Facing-self needs a live actor; a dead one falls through to the default.
		if(directionSelectionType == ActorAOEDirectionSelection.DIRECTION_AT_SELF && actor.isAlive)
		{
			return actor.GetView().forward2D;
		}
		if (directionSelectionType == ActorAOEDirectionSelection.CENTER_TARGET)
		{
			Actor target = actor.GetState().target;
			if(target == null)
			{
				// Without a current target, a random valid target is used to aim.
				IList<Actor> targetActors = resolver.Targets(actor.GetState().team, targets);
				if (0 < targetActors.Count)
				{
					int i = UnityEngine.Random.Range(0, targetActors.Count);
					target = targetActors[i];
				}
			}
			if (target != null)
			{
				Vector2 d = target.GetState().obstacle.position - center.CutYAxis();
				// A target on the center gives no direction, so the fixed unnormalized Vector2.one
				// is returned, the same as the default.
				return d.sqrMagnitude < 0.001f ? Vector2.one : d.normalized;
			}
		}
		return Vector2.one;
	}

	public static void Emmit(
	    ActorsResolver          resolver,
        ActionWait<AOEStartParams>       action,
	    Vector3?                position,
	    Actor                   actor,
	    ActorAOEProfile         profile,
	    ActorTargets         targets)
	{
		Vector3? _position = null;
		        
		// An explicit position wins. Otherwise the profile picks a center, with the caster's own
		// position as a fallback when useSelfPosition is 1.
		if (!position.HasValue)
		{
			_position = AbilityResolver.GetAOECenter(resolver, actor, targets, profile);
			if (!_position.HasValue && profile.useSelfPosition == 1)
			{
				_position = actor.GetView().position;
			}
		}
		else
		{
			_position = position;
		}

		if (_position.HasValue)
		{
			Vector2 direction = AbilityResolver.GetAOEDirection(resolver, actor, targets, profile.directionSelectionType, _position.Value);
			resolver.abilityResolver.StartAction(action, new AOEStartParams(_position.Value, direction));
		}
		else
		{
			// With no center, the action is parked and starts at the caster's next attack, aimed
			// at that attack's target.
			resolver.abilityResolver.AddAOE(actor, action);
		}
	}
    
	public static void Emmit(
	    ActorsResolver          resolver,
	    Actor                   actor,
	    Vector3?                position,
        ActorAOEProfile         profile,
	    ActorTargets         targets,
	    object                  parent)
	{
		Actor.State s = actor.GetState();

		List<ActionWait<AOEStartParams>> actions = new List<ActionWait<AOEStartParams>>();
		// Any projectile comes first in the sequence, before the area effect.
		if (null != profile.projectile)
		{
			actions.Add(new ActorActionFireProjectile(resolver, actor, profile.projectile));
		}

		AOE aoe = new AOE(resolver, s.team, targets)
		{
			duration    = profile.duration,
			period      = profile.period,
			form        = profile.form,
			delay       = profile.delay,
			effectDelay = profile.effectDelay,
			doDelegate  = new AOECommon(actor, profile)
		};
		actions.Add(aoe);

		var act_with_wait = new ActionWaitSequence<AOEStartParams>(resolver, actions);
		// The parent lets Handle_AbilityCoolDownFinished drop this sequence if it is still parked
		// when its ability comes off cooldown.
		act_with_wait.parent = parent;
		Emmit(resolver, act_with_wait, position, actor, profile, targets);
	}
}

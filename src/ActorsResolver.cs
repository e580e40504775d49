/*
 * Runs combat for a dungeon's actors. It keeps filtered live views of heroes, monsters, healers
 * and controllable actors over the dungeon's entity set. It turns each hit into an hp change
 * through miss and crit rolls, block, dodge, defence, shields and god mode, and it picks targets
 * by a threat score. Start must run first: Init wires the event handlers, creates the ability
 * resolver that the hit and effect code calls, and hooks the application update ticks. Hits flow
 * from ApplyAttack through Hit and HitOneTarget to ChangeHp, whose events make healers and injured
 * actors re-pick targets; kill events mark actors dead, refresh the filters and check whether a
 * side is wiped out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ActorsResolver : GameProcess
{
	/// <summary>
	/// Kinds of floating combat label; GetActorInfo maps each one to a localized string.
	/// </summary>
	public enum TextType
	{
		BLOCK,
		MISS,
		DODGE,
		IMMUNE
	}

	/// <summary>
	/// Hands out new actor ids and stores the attacker and taunt records that TPS reads when
	/// scoring threat.
	/// </summary>
	public ActorsStatistics statistics = new ActorsStatistics();
	/// <summary>
	/// One-shot flag: PrepareHitProfile lets the next eligible hit skip the miss roll, then sets it
	/// back to false on every call, whether or not a roll was skipped.
	/// </summary>
	public Zenmetor.RuntimeDataProtection.Encrypted<bool> nextHitDoesntMiss = false;
	/// <summary>
	/// Applies god mode to every actor whose origin team is HEROES; CheckGodMode keeps their hp
	/// from reaching zero.
	/// </summary>
	public Zenmetor.RuntimeDataProtection.Encrypted<bool> godMode = false;
	/// <summary>
	/// Same as godMode, but for actors whose origin team is MONSTERS.
	/// </summary>
	public Zenmetor.RuntimeDataProtection.Encrypted<bool> godModeForMonsters = false;
	public ActorsEvents events = new ActorsEvents();

	/// <summary>
	/// Created in Init, so calls that reach it before Start find it null.
	/// </summary>
	AbilityResolver _abilityResolver;
	public IAbilityResolver abilityResolver { get; private set; }
	/// <summary>
	/// Static and shared by every instance and every GetDynamicObstacles call; each call clears the
	/// list, so a list returned earlier is overwritten by the next call.
	/// </summary>
	static List<ObstaclePS> tmpListObstacles1 = new List<ObstaclePS>(16);
	static List<ObstaclePS> tmpListObstacles2 = new List<ObstaclePS>(16);

	DungeonContext _dungeon;

	public DungeonContext ctx
	{
		get { return this._dungeon; }
	}

	/// <summary>
	/// Each of these properties returns a read-only wrapper over the filter's current list rather
	/// than a copy.
	/// </summary>
	public IList<Actor> controllables
	{
		get
		{
			return this._controllables.Get().AsReadOnly();
		}
	}

	public IList<Actor> allHeroes
	{
		get
		{
			return this._heroes.Get().AsReadOnly();
		}
	}

	public IList<Actor> allMonsters
	{
		get
		{
			return this._monsters.Get().AsReadOnly();
		}
	}

	public IList<Actor> allMonsterHealers
	{
		get
		{
			return this._monstersHealers.Get().AsReadOnly();
		}
	}

	public IList<Actor> allActors
	{
		get
		{
			return this._allLiveActors.Get().AsReadOnly();
		}
	}

	public int monstersAmount
	{
		get
		{
			return this._monsters.Get().Count;
		}
	}

	/// <summary>
	/// _allActors has no predicate, so it also holds dead actors until RemoveActor takes them out
	/// of the entities; every other filter requires isAlive. Code that changes isAlive, team or
	/// isControllable calls UpdateFilters for that actor right afterwards.
	/// </summary>
	EntityClassFilter<Actor> _allActors;
	EntityClassFilter<Actor> _allLiveActors;
	EntityClassFilter<Actor> _heroes;
	EntityClassFilter<Actor> _monsters;
	EntityClassFilter<Actor> _heroesHealers;
	EntityClassFilter<Actor> _monstersHealers;
	EntityClassFilter<Actor> _controllables;
	List<ActorAction> _actions;

	ActorModification healerToAttackerDamage;
	ActorModification healerToAttackerDamageOffHand;
	ActorModification healerToAttackerMagicDamage;
	ActorModification healerToAttackerMagicDamageOffHand;

	/// <summary>
	/// Fraction of raw attack that always gets through defence; a battle min-damage value of 10
	/// becomes 0.1.
	/// </summary>
	float _minDamagePart;
	/// <summary>
	/// Vertical stacking index for debug text; Handle_Update resets it before each actor and
	/// ShowPropertyDebugInfo raises it after each line it adds.
	/// </summary>
	static float _debugInfoPadding = 0.0f;

	public ActorsResolver(DungeonContext dungeon)
	{
		this._dungeon = dungeon;

		this._allActors = new EntityClassFilter<Actor>(this._dungeon.entities);
		this._allLiveActors = new EntityClassFilter<Actor>(this._dungeon.entities, a => a.isAlive);
		this._heroes = new EntityClassFilter<Actor>(this._dungeon.entities, a => a.isAlive && a.GetState().team == Team.HEROES);
		this._monsters = new EntityClassFilter<Actor>(this._dungeon.entities, a => a.isAlive && a.GetState().team == Team.MONSTERS);
		this._heroesHealers = new EntityClassFilter<Actor>(this._dungeon.entities, a => a.isAlive && a.GetState().team == Team.HEROES && a.GetState().healer);
		this._monstersHealers = new EntityClassFilter<Actor>(this._dungeon.entities, a => a.isAlive && a.GetState().team == Team.MONSTERS && a.GetState().healer);
		this._controllables = new EntityClassFilter<Actor>(this._dungeon.entities, a => a.isAlive && a.GetState().isControllable);

		this._actions = new List<ActorAction>();
		_debugInfoPadding = 0.0f;

		// The config percent is negated so that the modification lowers damage; a setting of 30
		// gives a -30 percent change. The four instances are shared by every healer that
		// TurnAnyHealerToAttacker converts.
		this.healerToAttackerDamage = new ActorModification(ActorProperty.DAMAGE, ActorOperator.PERCENT, -ctx.app.conf.combat.healerToAttackerDecreasePercent);
		this.healerToAttackerDamageOffHand = new ActorModification(ActorProperty.DAMAGE_OFF_HAND, ActorOperator.PERCENT, -ctx.app.conf.combat.healerToAttackerDecreasePercent);
		this.healerToAttackerMagicDamage = new ActorModification(ActorProperty.MAGIC_DAMAGE, ActorOperator.PERCENT, -ctx.app.conf.combat.healerToAttackerDecreasePercent);
		this.healerToAttackerMagicDamageOffHand = new ActorModification(ActorProperty.MAGIC_DAMAGE_OFF_HAND, ActorOperator.PERCENT, -ctx.app.conf.combat.healerToAttackerDecreasePercent);

		// Read once here, so the minimum-damage share stays fixed for this battle.
		this._minDamagePart = this._dungeon.currentBattle.battleRef.GetMinDamage(ctx.eventDifficulty) / 100f;
	}

	/// <summary>
	/// Uses the unfiltered set, so it is also true for dead actors still in the entities.
	/// </summary>
	public bool ContainActor(Actor actor)
	{
		return _allActors.Contains(actor);
	}

	/// <summary>
	/// Searches live actors only and returns null when no actor has the id.
	/// </summary>
	public Actor ActorById(int idInt)
	{
		return this._allLiveActors.Get().Find(a =>
		{
			return a.idInt == idInt;
		});

	}

	public Actor ActorByRefId(string refId)
	{
		return this._allLiveActors.Get().Find(a =>
		{
			return a.GetState().reference.id == refId;
		});

	}

	/// <summary>
	/// SingleOrDefault throws if two party heroes share the actor's reference id;
	/// GetHeroBindedToActor takes the first match instead.
	/// </summary>
	public Hero FindHeroByActor(Actor actor)
	{
		return ctx.app.coreCtx.heroesInParty.SingleOrDefault(h =>
		{
			return h.refId == actor.GetState().reference.id;
		});
	}

	public Actor CreateActor()
	{
		return new Actor(statistics.nextId);
	}

	/// <summary>
	/// Joining is deferred: the actor is added to the entity set only in Handle_ActorViewStarted,
	/// after the view starter fires, so until then it is absent from every filter and lookup.
	/// </summary>
	public void AddActor(Actor actor, GameObject go)
	{
		actor.Add(new Actor.View(ctx, actor, go));

		actor.GetView().ForceCollider(true);

		var starter = new ActorViewStarter(actor);
		starter.OnActorViewStarted += Handle_ActorViewStarted;
		starter.Start();
	}

	public bool IsActorSelected(Actor actor)
	{
		return actor == ctx.processes.Get<CombatInputResolver>().selectedActor;
	}

	/// <summary>
	/// If the resolver was terminated while the view was starting, the actor is destroyed instead
	/// of joining. Modifications are committed before hp is set so that maxHP already includes
	/// them, and entities.Add comes last so the actor reaches the filters fully set up.
	/// </summary>
	private void Handle_ActorViewStarted(Actor actor)
	{
		if (ActionState.Terminated == this.actionState)
		{
			actor.Destroy();
			return;
		}

		actor.GetState().confMgr.CommitModifications();

		// set hp to maximum
		actor.GetState().hp = actor.GetState().conf.maxHP;

		// autopilot must me added after commit modifications
		actor.Add(new Actor.Autopilot(actor, this));

		// DEBUG: setup actor debugger
		var ad = UnityUtils.GetComponent<ActorDebugger>(actor.GetView().go);

		ad.state = actor.GetState();
		ad.view = actor.GetView();
		ad.autopilot = actor.GetAutopilot();


		this._dungeon.entities.Add(actor);


		LangUtils.InvokeEvent(this.events.OnActorStarted, actor);
	}

	/// <summary>
	/// Runs after the hp change and the floating text, so the text can show more damage than is
	/// kept. The actor is affected by its own godMode flag or by the global flag for its origin
	/// team. With maxHP 1000 and godModePartHp 0.2 the floor is 200: a drop from 500 to 100 is
	/// lifted to 200, and a drop from 200 to 150 becomes 199, so later hits still cost one point.
	/// Any hp of zero or less becomes 1.
	/// </summary>
	private void CheckGodMode(int deltaHp, Actor.State st, float oldHp)
	{
		// God mode behaviour for a hero
		var isAffectedFlag = st.godMode || (this.godMode && st.originTeam == Team.HEROES);
		// God mode behaviour for a monster
		isAffectedFlag |= this.godModeForMonsters && Team.MONSTERS == st.originTeam;
		if (isAffectedFlag)
		{
			if (deltaHp < 0)
			{
				float godModePartHp = st.conf.maxHP * this.ctx.app.conf.combat.godModePartHp;
				if (st.hp < godModePartHp && oldHp > godModePartHp)
				{
					st.hp = godModePartHp;
				}
				else if (st.hp < godModePartHp && oldHp <= godModePartHp)
				{
					st.hp = oldHp - 1;
				}
			}
			if (st.hp <= 0)
			{
				st.hp = 1;
			}
		}
	}

	/// <summary>
	/// Damage hits the shield first, then hp. Shield 30 with delta -50 gives shield 0, hp down 20
	/// and a return of -20; shield 30 with delta -10 gives shield 20, hp unchanged and a return of
	/// -10. Healing, or damage with no shield, goes straight to hp and returns 0, which ChangeHp
	/// reads as no shield involved.
	/// </summary>
	private int CheckShield(int deltaHp, Actor.State st)
	{
		if (st.shieldHp > 0 && deltaHp < 0)
		{
			int _deltaHp = (int)st.shieldHp + deltaHp;
			if (_deltaHp < 0)
			{
				st.shieldHp = 0;
				st.hp = st.hp + _deltaHp;

				return _deltaHp;
			}
			else
			{
				st.shieldHp = st.shieldHp + deltaHp;
				return deltaHp;
			}
		}
		else
		{
			st.hp = st.hp + deltaHp;
		}

		return 0;

	}

	public void ChangeHp(Actor actor, int deltaHp, bool crit, bool withText)
	{
		var st = actor.GetState();
		var oldHp = st.hp;

		// forChangeHp blocks every change; forDamage blocks only a delta of zero or less. Either
		// way no text, god-mode check or event follows.
		if (st.immunity.forChangeHp || (deltaHp <= 0 && st.immunity.forDamage))
		{
			return;
		}

		var view = actor.GetView();

		var textStyle = crit ? (deltaHp > 0 ? UIFloatingStyle.COMBAT_HEALING_CRIT : UIFloatingStyle.COMBAT_DAMAGE_CRIT) :
							    (deltaHp > 0 ? UIFloatingStyle.COMBAT_HEALING : UIFloatingStyle.COMBAT_DAMAGE);

		int shieldAffect = CheckShield(deltaHp, st);

		if (withText)
		{
			// When the shield took part, only the share that reached hp is shown, and nothing at
			// all when the shield absorbed the whole hit. Heal text is shifted 40 units left and
			// damage text 40 units right.
			if (shieldAffect != 0)
			{
				if (oldHp != st.hp)
				{
					UIFloatingManager.AddText((st.hp - oldHp).ToString(), ctx.WorldToUIPosition(view.textPosition) + new Vector3(deltaHp > 0 ? -40 : 40, 0, 0), textStyle);
				}
			}
			else
			{
				UIFloatingManager.AddText(deltaHp.ToString(), ctx.WorldToUIPosition(view.textPosition) + new Vector3(deltaHp > 0 ? -40 : 40, 0, 0), textStyle);
			}
		}

		CheckGodMode(deltaHp, st, oldHp);

		// The event fires only on a real hp change, so fully absorbed hits do not make healers
		// re-pick in Handle_ActorChangedHp.
		if (oldHp != st.hp)
		{
			LangUtils.InvokeEvent(this.events.OnActorChangedHp, actor);
		}
	}

	void ChangeHpWithEffects(Actor actor, int deltaHp, bool crit)
	{
		ChangeHp(actor, deltaHp, crit, true);
	}

	/// <summary>
	/// Clears the flags that keep an actor out of combat, skips its first ability cast and forces
	/// its health bar to show.
	/// </summary>
	public void PrepareToCombat(Actor actor)
	{
		var state = actor.GetState();

		state.movingToVisibleArea = false;
		state.invisibleForAggroList = false;
		state.godMode = false;
		state.immunity.forChangeHp = false;
		state.resetTimeBeforeChangingPosition();

		this._abilityResolver.SkipFirstCast(actor);

		actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_SHOW);
	}

	/// <summary>
	/// UpdateFilters follows the isControllable change so that controllables drops the actor;
	/// TotalUnLockHero reverses all three settings the same way.
	/// </summary>
	public void TotalLockHero(Actor actor)
	{
		actor.GetState().underResolverControl = true;
		actor.GetView().iconsEnabled = false;
		actor.GetState().isControllable = false;
		UpdateFilters(actor);
	}

	public void TotalUnLockHero(Actor actor)
	{
		actor.GetState().underResolverControl = false;
		actor.GetView().iconsEnabled = true;
		actor.GetState().isControllable = true;
		UpdateFilters(actor);
	}

	/// <summary>
	/// Commits once after all entries are added and ignores a null list. Hit, PrepareHitProfile and
	/// GetAbilityDamage pair Modify with UnModify, so forAttack changes last only for one
	/// calculation.
	/// </summary>
	public void Modify(Actor actor, List<ActorModification> modifications)
	{
		if (null != modifications)
		{
			modifications.ForEach(m => actor.GetState().confMgr.AddModification(m));

			actor.GetState().confMgr.CommitModifications();
		}
	}

	public void UnModify(Actor actor, List<ActorModification> modifications)
	{
		if (null != modifications)
		{
			modifications.ForEach(m => actor.GetState().confMgr.RemoveModification(m));

			actor.GetState().confMgr.CommitModifications();
		}
	}

	/// <summary>
	/// Picks the physical or magic value for the hand, then rolls dispersion. Damage 100 with
	/// dispersion 0.1 gives 90 to 110; off hand with offHandPower 0.5 gives 45 to 55.
	/// </summary>
	float GetATK(Actor.State actor, DamageType damageType, bool isOffHand)
	{
		float damage = isOffHand ? actor.conf.damageOffHand : actor.conf.damage;
		if (damageType == DamageType.MAGIC)
		{
			damage = isOffHand ? actor.conf.damageMagicOffHand : actor.conf.damageMagic;
		}
		float dispersion = isOffHand ? actor.conf.dispersionOffHand : actor.conf.dispersion;
		damage *= (1 + Random.Range(-dispersion, dispersion));   // +/-X% power
		return isOffHand ? damage * actor.conf.offHandPower : damage;
	}

	/// <summary>
	/// Same as GetATK but without the dispersion roll, so the second damage type always uses the
	/// nominal value.
	/// </summary>
	float GetATKForSecondDamageType(Actor.State actor, DamageType damageType, bool isOffHand)
	{
		float damage = isOffHand ? actor.conf.damageOffHand : actor.conf.damage;
		if (damageType == DamageType.MAGIC)
		{
			damage = isOffHand ? actor.conf.damageMagicOffHand : actor.conf.damageMagic;
		}
		return isOffHand ? damage * actor.conf.offHandPower : damage;
	}

	public float GetDefence(Actor.State actor, DamageType damageType)
	{
		if (damageType == DamageType.MAGIC)
		{
			return actor.conf.magicDefence;
		}
		return actor.conf.defence;
	}

	/// <summary>
	/// Healers return a positive value equal to their rolled attack and ignore the target's
	/// defence. Everyone else returns a negative value of at least 1, so a landed hit always asks
	/// for at least one point before shields and god mode.
	/// </summary>
	int GetDeltaHp(bool healer, Actor.State target, Actor.State actor, DamageType damageType, bool crit, bool isOffHand)
	{
		if (healer)
		{
			return Mathf.CeilToInt(GetATK(actor, damageType, isOffHand));
		}
		else
		{
			float atk = GetATK(actor, damageType, isOffHand);
			float def = GetDefence(target, damageType);
			var deltaHp = crit ? GetDeltaHpAccordingDefence(atk, def, actor.conf.critRateCoef, target.conf.damageReduction, target.conf.amplifyDamage) :
				GetDeltaHpAccordingDefence(atk, def, target.conf.damageReduction, target.conf.amplifyDamage);
			return -1 * Mathf.Max(1, deltaHp);
		}

	}

	/// <summary>
	/// Unlike GetDeltaHp there is no crit and no minimum of 1, so this part can be 0.
	/// </summary>
	int GetDeltaHpForSecondDamageType(bool healer, Actor.State target, Actor.State actor, DamageType damageType, bool isOffHand)
	{
		if (healer)
		{
			return Mathf.CeilToInt(GetATKForSecondDamageType(actor, damageType, isOffHand));
		}
		else
		{
			float atk = GetATKForSecondDamageType(actor, damageType, isOffHand);
			float def = GetDefence(target, damageType);
			var deltaHp = GetDeltaHpAccordingDefence(atk, def, target.conf.damageReduction, target.conf.amplifyDamage);
			return -1 * deltaHp;
		}

	}

	/// <summary>
	/// Crit version: with damage 100, defence 30, crit coefficient 2 and min part 0.1, it takes
	/// max(140, 20) = 140. Defence above attack still leaves the min-part share. Reduction and
	/// amplify are percents applied in turn, each factor clamped at 0, and the result is rounded
	/// up.
	/// </summary>
	public int GetDeltaHpAccordingDefence(float damage, float defence, float critRateCoef, float damageReduction, float amplifyDamage)
	{
		float demageWithDefence = critRateCoef * (damage - defence);
		float demageAtMinDemage = this._minDamagePart * damage * critRateCoef;
		float deltaHp = Mathf.Max(demageWithDefence, demageAtMinDemage);

		if (damageReduction != 0)
		{
			deltaHp = Mathf.Max(0, 1 - damageReduction / 100) * deltaHp;
		}

		if (amplifyDamage != 0)
		{
			deltaHp = Mathf.Max(0, 1 + amplifyDamage / 100) * deltaHp;
		}

		return Mathf.CeilToInt(Mathf.Max(0, deltaHp));
	}

	/// <summary>
	/// With damage 100, defence 30 and min part 0.1 it takes max(70, 10) = 70; damageReduction 20
	/// gives 56, amplifyDamage 10 gives 61.6, and rounding up returns 62. With defence 120 the min
	/// part wins: max(-20, 10) = 10.
	/// </summary>
	public int GetDeltaHpAccordingDefence(float damage, float defence, float damageReduction, float amplifyDamage)
	{
		float demageWithDefence = (damage - defence);
		float demageAtMinDemage = this._minDamagePart * damage;
		float deltaHp = Mathf.Max(demageWithDefence, demageAtMinDemage);

		if (damageReduction != 0)
		{
			deltaHp = Mathf.Max(0, 1 - damageReduction / 100) * deltaHp;
		}

		if (amplifyDamage != 0)
		{
			deltaHp = Mathf.Max(0, 1 + amplifyDamage / 100) * deltaHp;
		}

		return Mathf.CeilToInt(Mathf.Max(0, deltaHp));
	}

	/// <summary>
	/// Tests each candidate from Targets(actor) against the hit form, anchored at the actor's
	/// obstacle position, or at the given position's x and z, and turned by the actor's facing; it
	/// also draws the form as a debug line.
	/// </summary>
	List<Actor> GetTargetsByHitForm(Actor actor, Actor mainTarget, ActorHitProfile profile, Vector3? position)
	{
		var clearTargets = Targets(actor);
		var resulTargets = new List<Actor>(clearTargets.Count);
		var currentPosition = actor.GetState().obstacle.position;

		if(position != null)
		{
			currentPosition = new Vector2(position.Value.x, position.Value.z);
		}

		foreach (var target in clearTargets)
		{
			if (profile.currentOneHandProfile.form.isPositionInside(currentPosition, actor.GetView().forward2D, target.GetState().obstacle.position, target.GetState().obstacle.radius))
			{
				resulTargets.Add(target);
			}
		}

		AOEDebugLine.Start(profile.currentOneHandProfile.form, actor.GetView().GetPositionOnGroundByPosition2D(currentPosition), actor.GetView().forward2D, float.NaN);

		return resulTargets;
	}

	/// <summary>
	/// Projectile hits go to the ability resolver as an action; Handle_ActorHitByProjectile is the
	/// path that calls Hit with a position and no approach profile. Other hits resolve at once.
	/// </summary>
	public void ApplyAttack(Actor target, Actor actor, ActorHitProfile profile, ActorApproachProfile approachProfile)
	{
		if (profile.currentOneHandProfile.useProjectile)
		{
			ActorActionHitByProjectile action = new ActorActionHitByProjectile(this, target, actor, profile);

			this._abilityResolver.StartAction(action);
		}
		else
		{
			Hit(target, actor, profile, approachProfile);
		}
	}

	/// <summary>
	/// Returns false for dead, blocked or dodged targets. Healers and alwaysHit skip both rolls,
	/// and dodge is rolled only after a failed block roll, so a blocked hit leaves the dodge
	/// recovery value as it was.
	/// </summary>
	bool HitOneTarget(Actor target, Actor actor, ActorHitProfile profile)
	{
		if (!target.isAlive)
		{
			return false;
		}

		var actorState = actor.GetState();
		var targetState = target.GetState();
		var hitProfile = profile.currentOneHandProfile;

		bool targetDodged = false;
		bool targetBlocked = false;

		var need = profile.alwaysHit != 1 && !actorState.healer;

		if (need)
		{
			targetBlocked = RandomUtils.RaffleOffPercent(targetState.conf.blockRate, targetState.recovery.block);
			RecoveryRate(ref targetState.recovery.block, ctx.app.conf.combat.blockRecoveryPercent, targetBlocked);
			if (targetBlocked)
			{
				ShowActorInfo(target, TextType.BLOCK);
			}
		}

		need = profile.alwaysHit != 1 && !actorState.healer && !targetBlocked;
		if (need)
		{
			targetDodged = RandomUtils.RaffleOffPercent(targetState.conf.dodgeRate, targetState.recovery.dodge);
			RecoveryRate(ref targetState.recovery.dodge, ctx.app.conf.combat.dodgeRecoveryPercent, targetDodged);
			if (targetDodged)
			{
				ShowActorInfo(target, TextType.DODGE);
			}
		}

		if (!targetDodged && !targetBlocked)
		{
			float prevHp = targetState.hp;
			int deltaHpMain = 0;
			int deltaHpAdditional = 0;

			if (hitProfile.makeDamage != 0)
			{
				deltaHpMain = GetDeltaHp(
					actorState.healer,
					targetState,
					actorState,
					hitProfile.mainDamageType,
					profile.crit,
					profile.isOffHand
				);

				deltaHpAdditional = GetDeltaHpForSecondDamageType(
					actorState.healer,
					targetState,
					actorState,
					hitProfile.secondDamageType,
					profile.isOffHand
				);

				ChangeHpWithEffects(target, deltaHpMain + deltaHpAdditional, profile.crit);
			}

			// Hp actually lost, positive for damage and measured after shields and god mode, while
			// the two deltas above are the requested amounts.
			float deltaHp = (prevHp - targetState.hp);

			// Healer hits raise no injury or kill events and never stun, knock back or turn
			// targets; only the satelite and dot steps below apply to them.
			if (!actorState.healer)
			{
				_abilityResolver.TryChangeAttakerHp(actor, target, deltaHp, deltaHpMain, deltaHpAdditional, profile);
				if (targetState.hp <= 0)
					LangUtils.InvokeEvent(events.OnActorKilled, target);
				else
				{
					// Recording the attacker feeds the wasAttacked branch of TPS.
					AddAttacker(target, actor);
					LangUtils.InvokeEvent(events.OnActorInjured, target, actor);

					if (deltaHp != 0)
					{
						target.GetView().Bleed();
					}

					_abilityResolver.Stun(target, hitProfile.stunProfile);
					_abilityResolver.KnockBack(actor.GetState().obstacle.position, actor, target, hitProfile.knockBack);

					_abilityResolver.TurnToEvil(target, hitProfile.turnToEvil);
				}
			}

			if (targetState.hp > 0)
			{
				_abilityResolver.TryAddSatelite(target, hitProfile.satelitesForTarget);
				_abilityResolver.Dot(actor, target, hitProfile.dot, false);
			}
		}

		return !targetDodged && !targetBlocked;

	}

	void Hit(Actor target, Actor actor, ActorHitProfile profile, ActorApproachProfile approachProfile)
	{
		Hit(target, actor, profile, approachProfile, null);
	}

	/// <summary>
	/// Returns early only for a dead single target when there is no form and no aoe. A miss shows
	/// text but still reaches the aoe step. Form hits strike every target inside the form and play
	/// sound and shake even if none landed. A single hit needs the not-miss zone for melee, or
	/// projectile reachability, and plays effects only if it was neither blocked nor dodged.
	/// </summary>
	void Hit(Actor target, Actor actor, ActorHitProfile profile, ActorApproachProfile approachProfile, Vector3? position)
	{
		var hitProfile = profile.currentOneHandProfile;
		if (hitProfile.form == null && hitProfile.aoe == null && !target.isAlive)
		{
			return;
		}

		Modify(actor, profile.forAttack);

		if (profile.miss)
		{
			ShowActorInfo(target, TextType.MISS);
		}
		else if (hitProfile.form != null)
		{
			var targets = GetTargetsByHitForm(actor, target, profile, position);
			targets.ForEach(t => HitOneTarget(t, actor, profile));

			SoundManager.PlaySound(hitProfile.hitSoundId);
			_abilityResolver.TryShake(profile);
			_abilityResolver.TryAddSatelite(actor, hitProfile.satelitesForCaster);
		}
		else
		{
			var targetIsReachableInNotMissZone = approachProfile != null && IsTargetReachableInNotMissZone(actor, target, approachProfile);
			var targetIsReachableByProjectile = approachProfile == null && (hitProfile.projectile == null || IsTargetReachableByProjectile(actor, target, hitProfile.projectile, position));

			if (targetIsReachableInNotMissZone || targetIsReachableByProjectile)
			{
				if (HitOneTarget(target, actor, profile))
				{
					SoundManager.PlaySound(hitProfile.hitSoundId);
					_abilityResolver.TryShake(profile);
					_abilityResolver.TryAddSatelite(actor, hitProfile.satelitesForCaster);
				}
			}
		}

		// The forAttack changes are removed before the aoe is emitted, so they are not in place
		// for it.
		UnModify(actor, profile.forAttack);

		if (hitProfile.aoe != null)
		{
			// The aoe centres on the given position, else on the target's view; a positive
			// useSelfPosition moves it to the caster. Healers aim it at allies.
			Vector3 aoePosition = position == null ? target.GetView().position : position.Value;
			if (0 < hitProfile.aoe.useSelfPosition)
			{
				aoePosition = actor.GetView().position;
			}

			AbilityResolver.Emmit(this, actor, aoePosition, hitProfile.aoe,
				actor.GetState().healer ? ActorTargets.ALLIENS : ActorTargets.ENEMIES, hitProfile.aoe);
		}
	}

	/// <summary>
	/// With no damage profile, the actor's weapon damage is used under its forAttack changes,
	/// adding an off-hand roll when an off-hand animation is set; it never crits. With a profile, a
	/// negative value is damage reduced by defence and a positive value is healing that ignores
	/// defence. A value of -50 against defence 20 and min part 0.1 gives -30, and 40 gives +40.
	/// </summary>
	int GetAbilityDamage(bool healer, Actor target, Actor actor, ActorDamageProfile damageProfile, List<ActorModification> forAttack)
	{
		int deltaHp = 0;
		if (damageProfile == null)
		{
			Modify(actor, forAttack);

			deltaHp = GetDeltaHp(
				healer,
				target.GetState(),
				actor.GetState(),
				actor.GetState().reference.damageType,
				false,
				false
			);

			if (!string.IsNullOrEmpty(actor.GetState().reference.offHandAnimation))
			{
				deltaHp += GetDeltaHp(
					healer,
					target.GetState(),
					actor.GetState(),
					actor.GetState().reference.damageType,
					false,
					true
				);
			}

			UnModify(actor, forAttack);
		}
		else
		{
			int abilityDamage = damageProfile.damage;
			DamageType damageType = damageProfile.damageType;

			deltaHp = GetDeltaHpAccordingDefence(
					abilityDamage < 0 ? -abilityDamage : abilityDamage,
					abilityDamage > 0 ? 0 : GetDefence(target.GetState(), damageType),
					abilityDamage > 0 ? 0 : target.GetState().conf.damageReduction,
					abilityDamage > 0 ? 0 : target.GetState().conf.amplifyDamage
			);
			deltaHp = (abilityDamage < 0 ? -1 : 1) * Mathf.Max(1, deltaHp);

		}

		return deltaHp;
	}

	/// <summary>
	/// Dot ticks never crit. Killed fires at zero hp or below; otherwise injury-by-ability fires
	/// only when hp really fell.
	/// </summary>
	public void HitOneTargetByDot(bool healer, Actor target, Actor actor, ActorDotProfile profile)
	{
		if (!target.isAlive)
		{
			return;
		}

		Actor.State targetState = target.GetState();
		float prevHp = targetState.hp;

		int deltaHp = GetAbilityDamage(
			healer,
			target,
			actor,
			profile.damageProfile,
			profile.forAttack
		);

		ChangeHp(target, deltaHp, false, true);

		if (targetState.hp <= 0)
		{
			LangUtils.InvokeEvent(events.OnActorKilled, target);
		}
		else if (prevHp > targetState.hp)
		{
			LangUtils.InvokeEvent(events.OnActorInjuredByAbility, target);
		}
	}

	public void HitOneTargetByAOE(Actor target, Actor actor, Vector2 centerAOE, ActorAOEProfile profile)
	{
		if (!target.isAlive)
		{
			return;
		}

		Actor.State targetState = target.GetState();
		float prevHp = targetState.hp;

		// A profile healer value of -1 inherits the caster's role, 1 forces healing, and any other
		// value means damage.
		bool healer = profile.healer == -1 ? actor.GetState().healer : 1 == profile.healer;

		// makeDamage of 0 skips the hp change, but survivors still get every effect below.
		int deltaHp = profile.makeDamage == 0 ? 0 :
			GetAbilityDamage(healer, target, actor, profile.damageProfile, profile.forAttack);

		if (deltaHp != 0)
		{
			ChangeHp(target, deltaHp, false, true);
		}

		if (targetState.hp <= 0)
		{
			LangUtils.InvokeEvent(events.OnActorKilled, target);
		}
		else if (prevHp > targetState.hp)
		{
			LangUtils.InvokeEvent(events.OnActorInjuredByAbility, target);
		}

		if (targetState.hp > 0)
		{
			_abilityResolver.Stun(target, profile.stunProfile);
			_abilityResolver.KnockBack(centerAOE, actor, target, profile.knockBack);
			_abilityResolver.TurnToEvil(target, profile.turnToEvil);

			_abilityResolver.TryAddSatelite(target, profile.satelitesForTarget);
			_abilityResolver.Dot(actor, target, profile.dotProfile, false);

			if (profile.useTaunt == 1)
			{
				_abilityResolver.Taunt(actor, target);
			}
		}
	}

	public void KillActor(Actor target)
	{
		if (target.isAlive)
		{
			// Asks for one point more than current hp: hp 50 becomes a delta of -51, leaving -1
			// when no shield, immunity or god mode steps in.
			ChangeHp(target, -(1 + Mathf.RoundToInt(target.GetState().hp)), false, false);
			LangUtils.InvokeEvent(events.OnActorKilled, target);
		}
	}

	/// <summary>
	/// Damage is partyLevel times bombBaseDamage, compared with half of current hp. With base 10,
	/// level 5 and hp 300 that is 50 against 150: revive-immune targets take the smaller, 50,
	/// others the larger, 150. The amount is capped at hp minus one, so hp 40 against 50 takes 39
	/// and is left with 1.
	/// </summary>
	public void HitByResurrectBomb(Actor target)
	{
		float currentHp = target.GetState().hp;

		int deltaHp = 0;

		if (target.GetState().immunity.forRevive)
		{
			deltaHp = Mathf.RoundToInt(Mathf.Min(ctx.app.conf.resurrect.bombBaseDamage * _dungeon.app.coreCtx.partyLevel, currentHp / 2));
		}
		else
		{
			deltaHp = Mathf.RoundToInt(Mathf.Max(ctx.app.conf.resurrect.bombBaseDamage * _dungeon.app.coreCtx.partyLevel, currentHp / 2));
		}

		if (currentHp <= deltaHp)
		{
			deltaHp = Mathf.RoundToInt(currentHp) - 1;
		}

		if (currentHp - deltaHp == 0)
		{
			return;
		}

		ChangeHp(target, -deltaHp, false, true);
		if (target.GetState().hp <= 0)
		{
			LangUtils.InvokeEvent(events.OnActorKilled, target);
		}
		else if (currentHp > target.GetState().hp)
		{
			LangUtils.InvokeEvent(events.OnActorInjuredByAbility, target);
		}
	}

	/// <summary>
	/// A success resets the bonus to 0; each failure adds percent, capped at 100. With percent 25
	/// the bonus goes 25, 50, 75, 100 over four failed rolls.
	/// </summary>
	void RecoveryRate(ref float recovery, float percent, bool result)
	{
		recovery = result ? 0 : Mathf.Min(100, recovery + percent);
	}

	/// <summary>
	/// Fills the miss, crit, fire-rate and slow fields under the profile's forAttack changes, so
	/// those changes can shift hitRate and critRate. Miss is rolled only for non-healers with a
	/// target, outside the tutorial and when neither alwaysHit nor alwaysCrit is 1.
	/// </summary>
	public void PrepareHitProfile(Actor actor, ActorHitProfile newProfile)
	{
		Modify(actor, newProfile.forAttack);

		var state = actor.GetState();


		var needMiss = !nextHitDoesntMiss && !state.healer &&
			state.isTargetLost == false &&
			newProfile.alwaysHit != 1 &&
			newProfile.alwaysCrit != 1 &&
			this.ctx.app.coreCtx.isTutorial == false;
		newProfile.miss = false;
		nextHitDoesntMiss = (Zenmetor.RuntimeDataProtection.Encrypted<bool>)false;

		if (needMiss)
		{
			// Default miss chance 5 with hitRate 90 gives 5 + 10 = 15 percent.
			float missChance = this.ctx.app.conf.combat.defaultMissChancePercent + (100 - state.conf.hitRate);
			newProfile.miss = RandomUtils.RaffleOffPercent(missChance, state.recovery.miss);

			RecoveryRate(ref state.recovery.miss, ctx.app.conf.combat.missRecoveryPercent, newProfile.miss);
		}

		var needCrit = !newProfile.miss && !state.healer;
		newProfile.crit = false;

		if (needCrit)
		{
			// alwaysCrit 1 forces a crit, 0 forbids it, and other values roll critRate; only -1
			// updates the crit recovery. A missed hit never crits.
			newProfile.crit = newProfile.alwaysCrit == 1 || (newProfile.alwaysCrit != 0 && RandomUtils.RaffleOffPercent(state.conf.critRate, state.recovery.crit));

			if (newProfile.alwaysCrit == -1)
			{
				RecoveryRate(ref state.recovery.crit, ctx.app.conf.combat.critRecoveryPercent, newProfile.crit);
			}
		}

		// Seconds between attacks: a firerate of 2 gives 0.5.
		newProfile.timeByFireRate = 1 / state.conf.firerate;
		newProfile.slow = state.conf.slow;

		UnModify(actor, newProfile.forAttack);
	}

	public void PopAndDeleteAttackProfile(Actor actor)
	{
		this._abilityResolver.PopAttackProfile(actor, true);
	}

	/// <summary>
	/// Builds a fresh profile from the cache: for a hit, a copy of the actor's base hit profile
	/// with any popped ability profile laid over it; otherwise the same for the approach profile.
	/// Only one of the two fields is filled per call.
	/// </summary>
	public AbilityAttackProfile PopAttackProfile(Actor actor, bool forHit)
	{
		AbilityAttackProfile profile = ObjectCache.New<AbilityAttackProfile>();

		var tempAttackProfile = this._abilityResolver.PopAttackProfile(actor, forHit);


		if (forHit)
		{
			if (tempAttackProfile != null && tempAttackProfile.hitProfile != null)
			{
				profile.hitProfile = ObjectCache.New<ActorHitProfile>(actor.GetState().hitProfile)
					.Override(tempAttackProfile.hitProfile);
			}
			else
			{
				profile.hitProfile = ObjectCache.New<ActorHitProfile>(actor.GetState().hitProfile);
			}
		}

		if (!forHit)
		{
			if (tempAttackProfile != null && tempAttackProfile.approachProfile != null)
			{
				profile.approachProfile = ObjectCache.New<ActorApproachProfile>(actor.GetState().approachProfile)
					.Override(tempAttackProfile.approachProfile);
			}
			else
			{
				profile.approachProfile = ObjectCache.New<ActorApproachProfile>(actor.GetState().approachProfile);
			}
		}

		return profile;
	}

	/// <summary>
	/// Uses the run animation only if the view has one and speed is above 10. origin ignores the
	/// state's override; an empty override also falls back to the default.
	/// </summary>
	public string MoveAnimationName(Actor actor, bool origin)
	{
		var state = actor.GetState();
		var isThereRunAnimation = actor.GetView().IsThereAnimation(Actor.State.RUN_ANIMATION_NAME);
		var defaultMoveAnimationName = isThereRunAnimation && state.conf.speed > 10
		? Actor.State.RUN_ANIMATION_NAME
		: Actor.State.WALK_ANIMATION_NAME;

		if (origin)
		{
			return defaultMoveAnimationName;
		}

		return state.moveAnimationName.Length == 0 ? defaultMoveAnimationName : state.moveAnimationName;
	}

	public string IdleAnimationName(Actor actor, bool origin)
	{
		if (origin)
		{
			return Actor.State.IDLE_ANIMATION_NAME;
		}
		var name = actor.GetState().idleAnimationName;
		return name.Length == 0 ? Actor.State.IDLE_ANIMATION_NAME : name;
	}

	public string IdleRandomAnimationName(Actor actor)
	{
		return Actor.State.IDLE_RANDOM_ANIMATION_NAME;
	}


	/// <summary>
	/// Any team other than MONSTERS gets the heroes list.
	/// </summary>
	public IList<Actor> MembersOfTeam(Team team)
	{
		return team == Team.MONSTERS ? _monsters.Get().AsReadOnly() : _heroes.Get().AsReadOnly();
	}

	/// <summary>
	/// Counts hits per attacker and target pair; TPS treats a count above zero as having been
	/// attacked.
	/// </summary>
	void AddAttacker(Actor target, Actor actor)
	{
		var info = statistics.ExpandAttackers(target, actor);
		info.amount++;
	}

	public void AddTauntAttacker(Actor target, Actor actor)
	{
		var info = statistics.ExpandAttackers(target, actor);
		info.taunt = statistics.nextTaunt;
	}

	public bool isEnemies(Actor actor1, Actor actor2)
	{
		return actor1.GetState().team != actor2.GetState().team;
	}

	public bool isAlliens(Actor actor1, Actor actor2)
	{
		return !isEnemies(actor1, actor2);
	}

	public ActorAlignment GetAlignment(Actor actor1, Actor actor2)
	{
		if (actor1 == null || actor2 == null) return ActorAlignment.NONE;

		return isEnemies(actor1, actor2) ? ActorAlignment.ENEMY : ActorAlignment.FRIEND;
	}

	public IList<Actor> Targets(Actor actor, ActorTargets targets)
	{
		return Targets(actor.GetState().team, targets);
	}

	public IList<Actor> Targets(Actor actor)
	{
		return Targets(actor.GetState().team, actor.GetState().targets);
	}

	/// <summary>
	/// ENEMIES gives the other team's live members and ALLIENS the same team's. Any other setting
	/// returns the unfiltered set, which can include dead actors.
	/// </summary>
	public IList<Actor> Targets(Team team, ActorTargets targets)
	{
		return targets == ActorTargets.ENEMIES ? (team == Team.MONSTERS ? this._heroes : this._monsters).Get().AsReadOnly()
			: targets == ActorTargets.ALLIENS ? (team == Team.MONSTERS ? this._monsters : this._heroes).Get().AsReadOnly()
			: this._allActors.Get().AsReadOnly();
	}

	/// <summary>
	/// Actors whose setting is neither ENEMIES nor ALLIENS accept any target.
	/// </summary>
	public bool IsTarget(Actor actor, Actor target)
	{
		if (actor.GetState().targets == ActorTargets.ENEMIES)
		{
			return isEnemies(actor, target);
		}
		else if (actor.GetState().targets == ActorTargets.ALLIENS)
		{
			return isAlliens(actor, target);
		}
		return true;
	}

	/// <summary>
	/// Picks uniformly among candidates, or returns null when there are none.
	/// </summary>
	public Actor RandomTarget(Actor actor, ActorTargets targets)
	{
		var candidates = Targets(actor.GetState().team, targets);
		return 0 < candidates.Count ? candidates[Random.Range(0, candidates.Count)] : null;
	}

	/// <summary>
	/// Returns the candidate with the highest positive TPS within autoAttackDistance, where an
	/// infinite distance means no limit. Ties keep the earlier candidate, and null comes back when
	/// no score is above zero.
	/// </summary>
	public Actor CheckAggroList(Actor actor)
	{
		var state = actor.GetState();
		var candidates = Targets(actor);
		Actor resultCandidate = null;
		float maxTps = 0;
		foreach (var c in candidates)
		{
			float distance = Distance(actor, c);
			if (double.IsPositiveInfinity(state.autoAttackDistance) || distance < state.autoAttackDistance)
			{
				float cTps = TPS(actor, c, distance);
				if (cTps > 0 && maxTps < cTps)
				{
					resultCandidate = c;
					maxTps = cTps;
				}
			}
		}

		return resultCandidate;
	}

	/// <summary>
	/// Edge-to-edge distance: centres 3 apart with radii 0.5 and 0.7 give 1.8, and overlapping
	/// actors give a negative value.
	/// </summary>
	public float Distance(Actor movable, Actor movableTarget)
	{
		return Distance(movable, movableTarget.GetState().obstacle.position, movableTarget.GetState().obstacle.radius);
	}

	/// <summary>
	/// Subtracts only the target's radius, since the position has none.
	/// </summary>
	public float DistanceAOE(Vector2 position, Actor movableTarget)
	{
		return (position - movableTarget.GetState().obstacle.position).magnitude - movableTarget.GetState().obstacle.radius;
	}

	public float Distance(Actor movable, Vector2 position, float radius)
	{
		return (movable.GetState().obstacle.position - position).magnitude - movable.GetState().obstacle.radius - radius;
	}

	public List<ObstaclePS> GetDynamicObstaclesForApproach(Actor actor, Actor target)
	{
		return GetDynamicObstaclesForApproach(actor, target, false);
	}

	/// <summary>
	/// Collects live actors other than the two, more than dist away from the mover and, unless
	/// withNearestToTraget is set, from the target too. The returned list is the shared static one.
	/// </summary>
	public List<ObstaclePS> GetDynamicObstaclesForApproach(Actor actor, Actor target, bool withNearestToTraget)
	{
		var obstacles = tmpListObstacles1;
		obstacles.Clear();
		float dist = 0.3f; // >= MIN_DISTANCE_BETWEEN_OBSTACLES

		foreach (var a in this._allLiveActors.Get())
		{
			if (actor != a && target != a && dist < Distance(a, actor))
			{
				if (withNearestToTraget || dist < Distance(a, target))
				{
					obstacles.Add(a.GetState().obstacle);
				}
			}
		}

		return obstacles;
	}

	/// <summary>
	/// Splits the other live actors: those clear of both actor and target go to excluded, and those
	/// within dist of either go to hard.
	/// </summary>
	public void GetDynamicObstaclesForApproach(Actor actor, Actor target,
		out List<ObstaclePS> excluded, out List<ObstaclePS> hard)
	{
		// "excluded" and "hard" must not be changed outside

		excluded = tmpListObstacles1;
		hard = tmpListObstacles2;

		excluded.Clear();
		hard.Clear();

		float dist = 0.45000002f; // >= MIN_ACTOR_2_ACTOR_DISTANCE

		foreach (var a in _allLiveActors.Get())
		{
			if (actor != a && target != a)
			{
				if (dist < Distance(a, actor) && dist < Distance(a, target))
				{
					excluded.Add(a.GetState().obstacle);
				}
				else
				{
					hard.Add(a.GetState().obstacle);
				}
			}
		}

	}

	public List<ObstaclePS> GetDynamicObstaclesForMoving(Actor actor)
	{
		return GetDynamicObstaclesForMoving(actor, true);
	}

	/// <summary>
	/// With checkDistance false every other live actor is returned; otherwise only those more than
	/// dist away.
	/// </summary>
	public List<ObstaclePS> GetDynamicObstaclesForMoving(Actor actor, bool checkDistance)
	{
		var obstacles = tmpListObstacles1;
		obstacles.Clear();
		float dist = 0.3f;

		foreach (var a in this._allLiveActors.Get())
		{
			if (actor != a)
			{
				if (!checkDistance || dist < Distance(a, actor))
				{
					obstacles.Add(a.GetState().obstacle);
				}
			}
		}

		return obstacles;
	}

	/// <summary>
	/// Like the approach split, but only distance to the moving actor counts.
	/// </summary>
	public void GetDynamicObstaclesForMoving(Actor actor, out List<ObstaclePS> excluded, out List<ObstaclePS> hard)
	{
		// "excluded" and "hard" must not be changed outside

		excluded = tmpListObstacles1;
		hard = tmpListObstacles2;

		excluded.Clear();
		hard.Clear();

		float dist = 0.45000002f; // >= MIN_ACTOR_2_ACTOR_DISTANCE

		foreach (var a in _allLiveActors.Get())
		{
			if (actor != a)
			{
				if (dist < Distance(a, actor))
				{
					excluded.Add(a.GetState().obstacle);
				}
				else
				{
					hard.Add(a.GetState().obstacle);
				}
			}
		}

	}

	public bool IsTargetReachable(Actor movable, Actor movableTarget, ActorApproachProfile profile)
	{
		return Distance(movable, movableTarget) <= profile.attackDistance;
	}

	/// <summary>
	/// Widens attack range by a team-specific percent: attackDistance 2 with 20 percent accepts up
	/// to 2.4.
	/// </summary>
	public bool IsTargetReachableInNotMissZone(Actor movable, Actor movableTarget, ActorApproachProfile profile)
	{
		float percent = movable.GetState().team == Team.HEROES ?
			this.ctx.app.conf.combat.notMissDistanceHeroesPercent : this.ctx.app.conf.combat.notMissDistanceMonstersPercent;

		return Distance(movable, movableTarget) <= profile.attackDistance * (1 + (percent / 100));
	}

	/// <summary>
	/// Self-guided projectiles always reach; others need the target's edge within distanceCoef of
	/// the impact position's x and z.
	/// </summary>
	bool IsTargetReachableByProjectile(Actor actor, Actor target, ActorProjectileProfile projectile, Vector3? position)
	{
		float distanceCoef = actor.GetState().team == Team.HEROES ?
			this.ctx.app.conf.combat.notProjectileMissDistanceHeroes : this.ctx.app.conf.combat.notProjectileMissDistanceMonsters;

		bool isTargetReachable = projectile.selfGuided == 1 || (DistanceAOE(new Vector2(position.Value.x, position.Value.z), target) < distanceCoef);

		return isTargetReachable;
	}

	/// <summary>
	/// Seconds of travel before the target is in range: distance 10, attack distance 2 and speed 4
	/// give 2. Already in range gives a negative value, and infinite attack distance gives 0.
	/// </summary>
	public float IsTargetReachableForTheTime(Actor movable, Actor movableTarget, ActorApproachProfile profile)
	{
		if (float.IsPositiveInfinity(profile.attackDistance))
		{
			return 0;
		}
		float distance = Distance(movable, movableTarget) - profile.attackDistance;
		return distance / movable.GetState().conf.speed;
	}

	public float IsPositionReachableForTheTime(Actor movable, Vector2 position)
	{
		float distance = (movable.GetState().obstacle.position - position).magnitude;
		return distance / movable.GetState().conf.speed;
	}

	/// <summary>
	/// Threat score used by CheckAggroList, where higher wins and 0 means never pick. Healers score
	/// allies by missing health, so partHp 0.25 gives 0.75, while a healer low on its own hp scores
	/// itself at minTauntAggro. For attackers, ability targets and taunts come first, with taunts
	/// ranked by their taunt value. Other enemies score 1 + 1/(distance+1), or 3 + that share when
	/// preferred, so distance 1 gives 1.5 or 3.5. Once they have attacked, the score becomes that
	/// share plus 1, times their DPS: 1.5 times DPS 20 gives 30.
	/// </summary>
	public float TPS(Actor actor, Actor target, float distance)
	{
		var state = actor.GetState();
		var targetState = target.GetState();

		if (targetState.invisibleForAggroList)
		{
			return 0.0f;
		}

		if (isAlliens(actor, target) && state.healer)
		{
			if (state == targetState && targetState.partHp < ctx.app.conf.combat.healSeftHpPart)
			{
				return ctx.app.conf.combat.minTauntAggro;
			}

			return 1 - targetState.partHp;
		}
		if (isEnemies(actor, target) && !state.healer)
		{
			bool isTargetForAbilityAttack = statistics.IsTargetForAbilityAttack(target, actor);
			if (isTargetForAbilityAttack)
			{
				return ctx.app.conf.combat.minAbilityAttackAggro;
			}

			int isTaunt = statistics.WasTauntAttacker(actor, target);
			if (isTaunt > 0)
			{
				return ctx.app.conf.combat.minTauntAggro + isTaunt;
			}

			bool wasAttacked = statistics.WasAttacker(actor, target) > 0;

			if (state.randomTarget)
			{
				// Integer Random.Range excludes the upper bound, so this subtracts 2 to 5.
				return ctx.app.conf.combat.minTauntAggro - Random.Range(2, 6);
			}

			if (state.isPreferingTarget(targetState))
			{
				if (state.lockInOnTarget)
				{
					return ctx.app.conf.combat.minTauntAggro - 2 + 1 / (distance + 1);
				}

				return wasAttacked ?
					(1 + 1 / (distance + 1)) * targetState.DPS :
					3 + 1 / (distance + 1);
			}

			return wasAttacked ?
				(1 + 1 / (distance + 1)) * targetState.DPS :
				1 + 1 / (distance + 1);
		}

		return 0.0f;
	}

	void Handle_Update300Ms()
	{
		LangUtils.InvokeEvent(this.events.OnUpdate300Ms);
	}

	void Handle_Update100Ms()
	{
		LangUtils.InvokeEvent(this.events.OnUpdate100Ms);
	}

	/// <summary>
	/// Monsters are counted by current team, but heroes by origin team among live actors, so a hero
	/// turned evil still keeps OnAllHeroesKill from firing.
	/// </summary>
	void InvokeTeamMembershipChanged()
	{
		if (this._monsters.Count() == 0)
		{	// dungeon is cleared
			LangUtils.InvokeEvent(this.events.OnAllMonstersKill);
		}

		int amountHeroes = 0;
		this._allLiveActors.Get().ForEach(a =>
		{
			if (a.GetState().originTeam == Team.HEROES)
			{
				amountHeroes++;
			}
		});

		if (amountHeroes == 0)
		{
			LangUtils.InvokeEvent(this.events.OnAllHeroesKill);
		}
        
	}

	/// <summary>
	/// Frees only the first turned hero found, by removing its turn-to-evil satelites.
	/// </summary>
	private void TryTurnToBackOneHero()
	{
		foreach (var monster in allMonsters)
		{
			if (monster.GetState().originTeam == Team.HEROES && monster.GetState().isTurnedToEvil)
			{
				this._abilityResolver.RemoveAllTimeSatelites<ActorSateliteTurnToEvil>(monster, null);
				break;
			}
		}
	}

	/// <summary>
	/// Order matters: the hero check runs while the actor is still in the live filters, and
	/// RemoveActorState marks it dead and refreshes the filters before the turn-back and the
	/// team-wipe checks read them.
	/// </summary>
	void Handle_ActorKilled(Actor actor)
	{
		if (this.allHeroes.Contains(actor))
		{
			GameAnalytics.Log_HERO_DEATH(this.ctx, actor);
		}

		actor.GetAutopilot().Die();
		RemoveActorState(actor);

		if (actor.GetState().originTeam == Team.HEROES)
		{
			TryTurnToBackOneHero();
		}

		InvokeTeamMembershipChanged();
	}

	/// <summary>
	/// The team changed, so the filters are refreshed and the actor is dropped from every target
	/// list before the wipe check.
	/// </summary>
	void Handle_ActorTurnBack(Actor actor)
	{
		UpdateFilters(actor);
		actor.GetView().CreateHealthBar(ctx);
		this._allLiveActors.Get().ForEach(a => a.GetState().RemoveTarget(actor));
		actor.GetState().target = null;
		InvokeTeamMembershipChanged();
	}

	/// <summary>
	/// The health bar type follows the origin team, and the bar is forced to show.
	/// </summary>
	void Handle_ActorTurnToEvil(Actor actor)
	{
		UpdateFilters(actor);
		var originTeam = actor.GetState().originTeam;
		actor.GetView().CreateHealthBar(ctx, originTeam == Team.MONSTERS ? HealthBar.Type.Monster : HealthBar.Type.Hero);
		actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_SHOW);
		this._allLiveActors.Get().ForEach(a => a.GetState().RemoveTarget(actor));
		actor.GetState().target = null;
		InvokeTeamMembershipChanged();
	}

	/// <summary>
	/// The actor is destroyed and leaves the entity set here, after the earlier kill handling left
	/// it in place.
	/// </summary>
	void Handle_ActorDied(Actor actor)
	{
		RemoveActor(actor);
	}

	void Handle_ActorAutoAtack(Actor actor)
	{
		if (actor.GetState().autopilotAvailable)
			actor.GetAutopilot().Attack(CheckAggroList(actor));
	}

	/// <summary>
	/// Only actors with random targeting and no lock re-pick after each attack.
	/// </summary>
	void Handle_AttackFinished(Actor actor)
	{
		if (actor.isAlive)
		{
			var state = actor.GetState();

			if (state.autopilotAvailable)
			{
				if (!state.lockInOnTarget && state.randomTarget)
				{
					actor.GetAutopilot().Attack(CheckAggroList(actor));
				}
			}
		}
	}

	/// <summary>
	/// Reacts from the injured target's side. A non-controllable attacker re-picks by aggro unless
	/// it uses random targeting, or is locked on and still has a target. A controllable one with no
	/// target strikes back at the attacker.
	/// </summary>
	void Handle_ActorInjured(Actor target, Actor actor)
	{
		if (!actor.isAlive)
		{
			return;
		}

		if (!target.isAlive)
		{
			return;
		}

		var state = target.GetState();
		var targetAutoPilotAvailable = state.autopilotAvailable && !state.underControl;

		if (!state.healer && targetAutoPilotAvailable)
		{
			if (!state.isControllable)
			{
				var lockInOnTarget = state.lockInOnTarget;
				var randomTarget = state.randomTarget;

				if (!randomTarget)
				{
					if (!lockInOnTarget || state.target == null)
					{
						target.GetAutopilot().Attack(CheckAggroList(target));
					}
				}
			}
			else if (state.target == null)
			{
				target.GetAutopilot().Attack(actor);
			}
		}
	}

	void Handle_ActorInjuredByAbility(Actor target)
	{
	}

	/// <summary>
	/// Every healer on the changed actor's current team that is not player-controlled, not under
	/// control and not moving into view re-picks its target.
	/// </summary>
	void Handle_ActorChangedHp(Actor target)
	{
		var healers = target.GetState().team == Team.MONSTERS ? _monstersHealers.Get() : _heroesHealers.Get();
		foreach (var healer in healers)
		{
			if (!healer.GetState().isControllable && !healer.GetState().underControl && !healer.GetState().movingToVisibleArea)
			{
				healer.GetAutopilot().Attack(CheckAggroList(healer));
			}
		}
	}

	void Handle_ActorTargetUnreachable(Actor actor, Actor target)
	{
		actor.GetState().isTargetUnreachable = true;
	}

	/// <summary>
	/// The ability resolver updates before any actor, and each actor updates autopilot, view, then
	/// state.
	/// </summary>
	void Handle_Update()
	{
		PathSearcher.ResetWorkingTime();

		_abilityResolver.Handle_Update();

		this._allActors.Get().ForEach(a =>
		{
			_debugInfoPadding = 0;

			a.GetAutopilot().Update();
			a.GetView().Update();
			a.GetState().Update();
		});

		LangUtils.InvokeEvent(events.OnUpdate);
	}

	void Handle_ActorHitByProjectile(Actor target, Actor actor, ActorHitProfile profile, Vector3 position)
	{
		Hit(target, actor, profile, null, position);
	}

	void Handle_ActorSpeedChange(Actor actor, float oldValue, float newValue)
	{
		actor.GetView().SetMovingSpeed(newValue);

		ShowPropertyDebugInfo("speed", actor, oldValue, newValue, 0);
	}

	void Handle_ActorMaxHpChange(Actor actor, float oldValue, float newValue)
	{
		// A new maximum refills hp to that value; the shield handler likewise sets the shield to
		// its new maximum.
		actor.GetState().hp = newValue;
	}

	void Handle_ActorShieldMaxHpChange(Actor actor, float oldValue, float newValue)
	{
		actor.GetState().shieldHp = newValue;

		ShowPropertyDebugInfo("shield", actor, oldValue, newValue, 1);
	}

	void Handle_ActorCooldownReductionChange(Actor actor, float oldValue, float newValue)
	{
		this._abilityResolver.ChangeCooldownCastAbilities(actor, newValue);
	}

	public void UpdateFilters(Actor actor)
	{
		this._dungeon.entities.UpdateFilters(actor);
	}

	public void RemoveTarget(Actor actor)
	{
		this._allLiveActors.Get().ForEach(a => a.GetState().RemoveTarget(actor));
	}
	/// <summary>
	/// Statistics read the state before it changes. isAlive is cleared before UpdateFilters so the
	/// live filters drop the actor, and RemoveTarget then clears it from every remaining live
	/// actor's targets.
	/// </summary>
	void RemoveActorState(Actor actor)
	{
		CollectKilledActorStatistics(actor);

		this._abilityResolver.RemoveActor(actor);

		actor.GetState().isAlive = false;
		actor.GetView().ForceCollider(false);
		statistics.RemoveActor(actor);
		UpdateFilters(actor);
		RemoveTarget(actor);
	}

	void RemoveActor(Actor actor)
	{
		actor.Destroy();
		_dungeon.entities.Remove(actor);
	}

	public void ShowActorInfo(Actor actor, TextType type)
	{
		var textPos = ctx.WorldToUIPosition(actor.GetView().textPosition);

		string info = GetActorInfo(type);

		var textStyle = GetTextStyle(type);

		UIFloatingManager.AddText(info, textPos, textStyle);
	}

	/// <summary>
	/// The localized label is used as a format string with text as its first argument.
	/// </summary>
	public void ShowActorInfo(Actor actor, string text, TextType type)
	{
		var textPos = ctx.WorldToUIPosition(actor.GetView().textPosition);

		string info = GetActorInfo(type);
		info = string.Format(info, text);

		var textStyle = GetTextStyle(type);

		UIFloatingManager.AddText(info, textPos, textStyle);
	}

	/// <summary>
	/// Converts only the first healer of the team found: it swaps in the secondary approach and hit
	/// profiles, returns the old ones to the cache, adds the shared damage decreases and clears its
	/// target. The list is copied before looping.
	/// </summary>
	public void TurnAnyHealerToAttacker(Team team)
	{
		List<Actor> list = new List<Actor>(this._allLiveActors.Get());
		foreach (var actor in list)
		{
			var state = actor.GetState();
			if (state.team == team && state.healer)
			{
				state.healer = false;
				state.targets = ActorTargets.ENEMIES;
				var approachProfile = state.approachProfile;
				state.approachProfile = ObjectCache.New<ActorApproachProfile>(state.approachProfile2);
				ObjectCache.Delete(approachProfile);
				var hitProfile = state.hitProfile;
				state.hitProfile = ObjectCache.New<ActorHitProfile>(state.hitProfile2);
				ObjectCache.Delete(hitProfile);

				state.confMgr.AddModification(this.healerToAttackerDamage);
				state.confMgr.AddModification(this.healerToAttackerDamageOffHand);
				state.confMgr.AddModification(this.healerToAttackerMagicDamage);
				state.confMgr.AddModification(this.healerToAttackerMagicDamageOffHand);
				state.target = null;
				UpdateFilters(actor);
				break;
			}
		}
	}

	/// <summary>
	/// Types without a case return an empty string.
	/// </summary>
	public string GetActorInfo(TextType type)
	{
		string info = string.Empty;
		switch (type)
		{
			case TextType.BLOCK:
				info = Zenmetor.Localization.Strings.GetString("BLOCK");
				break;
			case TextType.MISS:
				info = Zenmetor.Localization.Strings.GetString("MISS");
				break;
			case TextType.DODGE:
				info = Zenmetor.Localization.Strings.GetString("DODGE");
				break;
			case TextType.IMMUNE:
				info = Zenmetor.Localization.Strings.GetString("IMMUNE");
				break;
		}

		return info;
	}

	UIFloatingStyle GetTextStyle(TextType type)
	{
		UIFloatingStyle style = UIFloatingStyle.COMBAT_GENERIC;

		return style;
	}


	/// <summary>
	/// Shown only when the config flag is on and the old value is defined; each line sits one unit
	/// above the previous one for the same actor.
	/// </summary>
	void ShowPropertyDebugInfo(string name, Actor actor, float oldValue, float newValue, int precision)
	{
		if (ctx.app.conf.combat.showActorModDebugInfo && oldValue != ActorConf.UNDEF_VALUE)
		{
			UIFloatingManager.AddText(
				name + " " + FloatToString(oldValue, precision) + " - " + FloatToString(newValue, precision),
				this.ctx.WorldToUIPosition(actor.GetView().textPosition + new Vector3(0, 1 + (_debugInfoPadding * 1), 0)),
				UIFloatingStyle.COMBAT_DEBUG_ACTOR_INFO
			);
			_debugInfoPadding++;
		}
	}


	string FloatToString(float value_, int precision)
	{
		return precision == 0 ?
			string.Empty + Mathf.RoundToInt(value_) :
			string.Empty + Mathf.RoundToInt(value_) + "," + Mathf.RoundToInt((10 * precision) * value_) % (10 * precision);
	}

	/// <summary>
	/// Init runs before base.Start so handlers and the ability resolver exist once the process is
	/// started.
	/// </summary>
	public override void Start()
	{
		Init();

		base.Start();
	}

	/// <summary>
	/// The ability resolver is created here because it needs this resolver, and the update hooks
	/// are attached last, after everything they call exists.
	/// </summary>
	private void Init()
	{
		this.events.OnActorChangedHp += Handle_ActorChangedHp;
		this.events.OnAttackFinished += Handle_AttackFinished;
		this.events.OnActorInjured += Handle_ActorInjured;
		this.events.OnActorInjuredByAbility += Handle_ActorInjuredByAbility;
		this.events.OnActorKilled += Handle_ActorKilled;
		this.events.OnActorTurnToEvil += Handle_ActorTurnToEvil;
		this.events.OnActorTurnBack += Handle_ActorTurnBack;
		this.events.OnActorAutoAtack += Handle_ActorAutoAtack;
		this.events.OnActorDied += Handle_ActorDied;
		this.events.OnActorTargetUnreachable += Handle_ActorTargetUnreachable;
		this.events.OnActorHitByProjectile += Handle_ActorHitByProjectile;
		this.events.OnActorPropertyChange[ActorProperty.SPEED] += Handle_ActorSpeedChange;
		this.events.OnActorPropertyChange[ActorProperty.SHIELD_MAX_HP] += Handle_ActorShieldMaxHpChange;
		this.events.OnActorPropertyChange[ActorProperty.MAX_HP] += Handle_ActorMaxHpChange;
		this.events.OnActorPropertyChange[ActorProperty.COOLDOWN_REDUCTION] += Handle_ActorCooldownReductionChange;

		this._abilityResolver = new AbilityResolver(this);
		this._abilityResolver.Start();
		this.abilityResolver = this._abilityResolver;

		UnityApplication.Instance().OnUpdate100Ms += Handle_Update100Ms;
		UnityApplication.Instance().OnUpdate300Ms += Handle_Update300Ms;
		UnityApplication.Instance().OnUpdate += Handle_Update;
	}

	/// <summary>
	/// Shutdown runs only from the started state, so a second Terminate does nothing.
	/// </summary>
	public override void Terminate()
	{
		if (ActionState.Started == this.actionState)
		{
			Shutdown();
			base.Terminate();
		}
	}

	/// <summary>
	/// Events are shut down before actors are destroyed, and the global update hooks are detached
	/// so no tick reaches a terminated resolver.
	/// </summary>
	private void Shutdown()
	{
		events.Shutdown();

		this._allActors.Get().ForEach(a => a.Destroy());
		this._abilityResolver.Terminate();

		this._actions.ForEach(c => c.Terminate());
		this._actions.Clear();
		this.abilityResolver = null;

		UnityApplication.Instance().OnUpdate100Ms -= Handle_Update100Ms;
		UnityApplication.Instance().OnUpdate300Ms -= Handle_Update300Ms;
		UnityApplication.Instance().OnUpdate -= Handle_Update;
	}

	/// <summary>
	/// The list is copied first because RemoveActor changes the entity set behind the filter.
	/// </summary>
	public void RemoveHeroCadavres()
	{
		var localAllActors = new List<Actor>(_allActors.Get());
		localAllActors.ForEach(a =>
		{
			if (!a.isAlive && a.GetState().originTeam == Team.HEROES)
			{
				RemoveActor(a);
			}
		});
	}

	/// <summary>
	/// Removes the first actor whose reference matches the hero, alive or not.
	/// </summary>
	public void RemoveHeroCadavre(Hero hero)
	{
		var localAllActors = new List<Actor>(_allActors.Get());
		foreach (var a in localAllActors)
		{
			if (hero.refId == a.GetState().reference.id)
			{
				RemoveActor(a);
				break;
			}
		}
	}

	/// <summary>
	/// Each live hero gets an equal share of the combat xp, scaled by its xpRate: 300 xp, 3
	/// starting heroes and xpRate 120 give 100 times 1.2 = 120. The guard avoids dividing by zero.
	/// </summary>
	public void CollectExperience()
	{
		DungeonStatisticsResolver statResolver = this.ctx.processes.Get<DungeonStatisticsResolver>();
		DungeonLootResolver lootResolver = this.ctx.processes.Get<DungeonLootResolver>();

		if (statResolver.startAmountHeroInCombat > 0)
		{
			foreach (var a in this._heroes)
			{
				Actor.State state = a.GetState();
				statResolver.AddXp(state.reference.id, lootResolver.amountXpForCombat / statResolver.startAmountHeroInCombat * (state.conf.xpRate / 100f));
			}
		}
	}

	/// <summary>
	/// Counts only actors whose origin team is MONSTERS and whose reference is a ClassMonsterRef.
	/// </summary>
	private void CollectKilledActorStatistics(Actor actor)
	{
		DungeonStatisticsResolver statResolver = this.ctx.processes.Get<DungeonStatisticsResolver>();

		Actor.State actorState = actor.GetState();
		ClassMonsterRef monsterRef = actorState.reference as ClassMonsterRef;

		if (actorState.originTeam == Team.MONSTERS && monsterRef != null)
		{
			statResolver.amountKilledMonstersInDungeon++;
		}
	}

	/// <summary>
	/// Keeps live heroes that have a party entry and sorts them by the absolute value of that
	/// entry's slot.
	/// </summary>
	public List<Actor> GetOwnedHeroesSorted()
	{
		List<Actor> result = allHeroes.Where(a => ctx.app.coreCtx.heroesInParty.Any(h => h.refId == a.GetState().reference.id)).ToList();
		result.Sort((Actor i, Actor j) => System.Math.Abs(GetHeroBindedToActor(i).slot).CompareTo(System.Math.Abs(GetHeroBindedToActor(j).slot)));
		return result;
	}

	public Hero GetHeroBindedToActor(Actor actor)
	{
		return ctx.app.coreCtx.heroesInParty.FirstOrDefault(i => i.refId == actor.GetState().reference.id);
	}

}

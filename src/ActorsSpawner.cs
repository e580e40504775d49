/*
 * Creates combat actors for a dungeon battle: heroes, monsters, an optional preview hero the
 * player does not own, and the on-screen ability buttons for heroes. Every actor goes through
 * AddActor. It builds the actor's stats and state from its class reference, creates its model and
 * registers it with ActorsResolver. Then it runs a hero or monster configuration step for items,
 * attacks, abilities and visuals. The finished stats are handed to the actor's config manager only
 * at the very end. Ability buttons are laid out in a row under a scene object named
 * AbilitiesAnchor, which is looked up on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;


public class ActorsSpawner : GameProcess {

	/// <summary>
	/// A preview hero is made only when the battle names a hero the player does not have and a pack
	/// of the configured preview rarity exists for it. It gets the fixed id "PREVIEW", a level
	/// taken from that pack, the pack's default items and a first-column skill upgrade.
	/// </summary>
	internal ActorsSpawner(DungeonContext ctx, BattleInfo battleInfo) {
		_ctx = ctx;
		var heroId = battleInfo.GetPreviewHeroId(_ctx.app.coreCtx);
		if (!string.IsNullOrEmpty(heroId) && !_ctx.app.coreCtx.IsThereHeroById(heroId)) {
			var pack = GetPreviewHeroPack(heroId);
			if (null != pack) {
				previewHero = new Hero
				{
					refId = heroId,
					id = "PREVIEW",
					level = _ctx.app.coreCtx.GetLevelForPack(pack)
				};
				previewHeroItems = ActorViewHelper.GetDefaultItemsForPack(pack, null, _ctx.app.coreCtx);
				new SkillsTreeCalculator(previewHero).ActiveSkillsFirstCollumUpgrade(_ctx.app.coreCtx);
			}
		}
	}

	public UnityEngine.GameObject abilitiesAnchor {
		get {
			// GameObject's == operator treats a destroyed object as null. So the anchor is
			// searched for again after it is destroyed, and on every access while no such object
			// exists.
			return null == _abilitiesAnchor ? _abilitiesAnchor = UnityEngine.GameObject.Find("AbilitiesAnchor") : _abilitiesAnchor;
		}
	}

	public Hero previewHero { get; private set; }

	public List<IEquippable> previewHeroItems { get; private set; }

	/// <summary>
	/// Looked up again on each read and needs previewHero to be set. Assignments are ignored.
	/// </summary>
	public HeroPackRef previewHeroPack {
		get { return GetPreviewHeroPack(previewHero.refId); }
		private set {}
	}

	private HeroPackRef GetPreviewHeroPack(string heroId) {
		return Reference.GetList<HeroPackRef>().FirstOrDefault(p => p.heroRef == heroId && p.rarity == _ctx.app.conf.combat.previewHeroPack);
	}

	/// <summary>
	/// Hero slots run from -1 to -4 and map to array indices 0 to 3. Example: heroes in slots -1
	/// and -3 fill indices 0 and 2, so the preview hero takes index 1 and gets slot -2. If all four
	/// are filled, nothing is added. A slot outside -1..-4 would throw.
	/// </summary>
	public void TryAddPreviewHero(List<Hero> heroes) {
		if (null != previewHero) {
			var slots = new Hero[4] { null, null, null, null };
			foreach (var hero in heroes) {
				slots[-hero.slot - 1] = hero;
			}
			for (int i = 0; i < slots.Length; i++) {
				if (null == slots[i]) {
					heroes.Add(previewHero);
					previewHero.slot = -i - 1;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Computed once, on the first read; -1 marks it as not yet computed. Integer division: party
	/// level 7 with a step of 3 gives 1 + 2 = 3. The setter is a no-op.
	/// </summary>
	public int heroesLevel {
		get {
			if (_heroesLevel < 0)
			{
				var pLvl = _ctx.app.coreCtx.partyLevel;
				_heroesLevel = 1 + pLvl / _ctx.app.conf.player.levelUpHeroStatesEachLevel;         
			}
			return _heroesLevel;
		}
		set {}

	}

	/// <summary>
	/// Only monsters that have a boss spawn are moved. The rotation is reset to identity before the
	/// configured yaw is applied, so the yaw is absolute rather than added to the current facing.
	/// </summary>
	public void TeleportBossToSpawnPoint() {
		var monsters = _ctx.processes.Get<ActorsResolver>().allMonsters;
		foreach (Actor monster in monsters) {
			if (null != monster.GetState().bossSpawn) {
				monster.GetView().position = monster.GetState().bossSpawn.GetCfg().location.position;
				monster.GetView().go.transform.rotation = UnityEngine.Quaternion.identity;
				monster.GetView().go.transform.Rotate(0, monster.GetState().bossSpawn.GetCfg().location.rotation, 0);

			}
		}
	}

	/// <summary>
	/// Example with button size (100, 100), spacing coefficient 0.3 and UI scale 1: the offset is
	/// (70, -70, -45). The y term also uses the button's width for the spacing part, so the result
	/// is measured from the anchor's world position.
	/// </summary>
	public UnityEngine.Vector3 firstAbilityPosition
	{
		get
		{
			var K = _ctx.app.quality.CombatUIScale;
			var posOffset = new UnityEngine.Vector3
				(
				AbilityButton.Size().x  * K - AbilityButton.Size().x * AbilityButton.spacingCoefficient * K,
				-AbilityButton.Size().y * K + AbilityButton.Size().x * AbilityButton.spacingCoefficient * K,
				-45.0f
				);
			return abilitiesAnchor.transform.position + posOffset;
		}
	}

	private bool IsIntroFirstHero(ClassRef reference) {
		return _ctx.app.coreCtx.isTutorialIntro &&
		_ctx.app.coreCtx.tutorial.GetCfg().heroFirstId == reference.id;
	}

	/// <summary>
	/// In the tutorial intro, the tutorial's first hero loads a separate model whose prefab name
	/// has "_intro" appended.
	/// </summary>
	public String GetModelPrefabName(ClassRef reference) {
		var modelName = reference.modelPrefabName;
		if(IsIntroFirstHero(reference)) {
			modelName += "_intro";
		}
		return modelName;
	}

	/// <summary>
	/// The model is placed at the spawn position, scaled evenly by the reference's scale, then
	/// turned by the spawn's yaw in degrees around Y.
	/// </summary>
	private UnityEngine.GameObject InstantiateActor(ActorSpawnProfile profile) {
		UnityEngine.GameObject actorModel = GameObjectCache.Instantiate(
			AssetBundlesUtils.LoadPrefab(App.dungeonCharactersPath + GetModelPrefabName(profile.ref_)),
			profile.spawn.GetCfg().location.position,
			UnityEngine.Quaternion.identity);
		actorModel.transform.localScale = new UnityEngine.Vector3(profile.ref_.scale, profile.ref_.scale, profile.ref_.scale);
		actorModel.transform.Rotate(0, profile.spawn.GetCfg().location.rotation, 0);
		return actorModel;
	}

	/// <summary>
	/// Fills the primary hit profile from the reference: main-hand animations and sounds, plus an
	/// off-hand when either off-hand animation name is non-empty. An empty off-hand animation name
	/// leaves that field unset. The second profile is built from the first so both attack slots
	/// start the same; OverrideAttack may then change either.
	/// </summary>
	private void InitHitProfile(Actor.State state, ClassRef reference) {
		state.hitProfile = ObjectCache.New<ActorHitProfile>();
		var profile = state.hitProfile;
		var oneHand = ObjectCache.New<ActorHitOneHandProfile>();
		oneHand.animProfile = new ActorAnimationProfile { animationName = reference.mainHandAnimation };
		oneHand.critAnimProfile = new ActorAnimationProfile { animationName = reference.critAnimation };
		oneHand.hitSoundId = reference.hitSoundId;
		oneHand.attackSoundId = reference.attackSoundId;
		oneHand.mainDamageType = reference.damageType;
		profile.mainHand = oneHand;
		// The setter copies it into the profile's own hand, so the temporary goes back to the cache.
		ObjectCache.Delete(oneHand);

		// only monsters have offHand animation	
		if (0 < reference.offHandAnimation.Length || 0 < reference.offHandCritAnimation.Length)
		{
			oneHand = ObjectCache.New<ActorHitOneHandProfile>();
			if (0 < reference.offHandAnimation.Length)
				oneHand.animProfile = new ActorAnimationProfile { animationName = reference.offHandAnimation };
			if (0 < reference.offHandCritAnimation.Length)
				oneHand.critAnimProfile = new ActorAnimationProfile { animationName = reference.offHandCritAnimation };
			oneHand.hitSoundId = reference.hitSoundId;
			oneHand.attackSoundId = reference.attackSoundId;
			oneHand.mainDamageType = reference.damageType;
			profile.offHand = oneHand;
			ObjectCache.Delete(oneHand);
		}

		state.hitProfile2 = ObjectCache.New<ActorHitProfile>(state.hitProfile);
	}

	/// <summary>
	/// The secondary approach profile is built from the primary one, so both start with the
	/// reference's attack distance and NORMAL type.
	/// </summary>
	private void InitApproachProfile(Actor.State state, ClassRef reference) {
		var approachProfile = state.approachProfile = ObjectCache.New<ActorApproachProfile>();
		approachProfile.attackDistance = reference.attackDistance;
		approachProfile.type = ActorApproachProfile.Type.NORMAL;
		state.approachProfile2 = ObjectCache.New<ActorApproachProfile>(state.approachProfile);
	}

	/// <summary>
	/// Without a projectile prefab the hand profiles are left as they are. Otherwise each existing
	/// hand gets its own projectile profile with the same prefab, velocity and guidance value.
	/// </summary>
	private void ConfigurateRangeAttack(Actor actor, float rangeAttackVelocity, UnityEngine.GameObject projectilePrefab, int selfGuided) {
		if (null != projectilePrefab) {
			var hitProfile = actor.GetState().hitProfile.mainHand;
			hitProfile.projectile = new ActorProjectileProfile { prefab = projectilePrefab, velocity = rangeAttackVelocity, selfGuided = selfGuided };
			if (null != actor.GetState().hitProfile.offHand) {
				hitProfile = actor.GetState().hitProfile.offHand;
				hitProfile.projectile = new ActorProjectileProfile { prefab = projectilePrefab, velocity = rangeAttackVelocity, selfGuided = selfGuided };
			}

		}
	}

	/// <summary>
	/// Dispersion is stored as a percentage, so 25 becomes 0.25 for both hands. blockAbilityCast is
	/// set after OverrideAttack because that call may replace state.hitProfile with a new object.
	/// Abilities from abilitiesRef are added first, then the extra abilities.
	/// </summary>
	private void ConfigurateMonster(Actor actor, MutableActorConf conf, ActorSpawnProfile profile) {
		var monster = profile.ref_ as ClassMonsterRef;
		conf.dispersion = (float)monster.dispersion / 100;
		conf.dispersionOffHand = (float)monster.dispersion / 100;
		ConfigurateRangeAttack(actor, monster.rangeAttackVelocity, DungeonUtils.LoadFXPrefab(monster.rangeAttackPrefabName), monster.prjSelfGuided);
		SetMonsterView(monster, actor);
		actor.GetState().aggroListConf = ActorXmlHelper.CreateInstanceAggroList(monster.aggroListConf);
		actor.GetState().changePositionConf = monster.changePositionConf;
		OverrideAttack(actor, monster);

		actor.GetState().hitProfile.blockAbilityCast = 1;
		if (null != monster.abilitiesRef) {
			monster.abilitiesRef.ForEach(x => AddMonsterAbility(actor, x));
		}
		AddExtraMonsterAbilities(actor, monster.extraAbilities);
	}

	/// <summary>
	/// Items come from the profile when it has them (the preview hero); otherwise from the hero's
	/// equipped items with defaults. Each item with a reference can add a self-guided projectile,
	/// so a later projectile item replaces an earlier one. Each item also adjusts the stat conf and
	/// applies its item effect.
	/// </summary>
	private void ConfigurateHero(Actor actor, MutableActorConf conf, ActorSpawnProfile profile) {
		OverrideAttack(actor, profile.ref_);
		var equippedItems = profile.items != null ? profile.items : ActorViewHelper.GetItemsWithDefaults(profile.ref_.id, _ctx.app.coreCtx);
		var extraModels = ActorViewHelper.GetExtraModels(equippedItems);
		AddExtraModels (actor, extraModels, false);

		equippedItems.ForEach(i =>
	    {
		    var itemRef = i.GetItemRef();
		    if (null != itemRef)
		    {
		    	var projItemRef = itemRef as ProjectileItemRef;
				if (null != projItemRef)
				{
					ConfigurateRangeAttack(actor, projItemRef.projectileVelocity, DungeonUtils.LoadFXPrefab(projItemRef.projectileFx),  1);
				}
				ActorConfCalculator.InitConfByItem(i, conf, _ctx.app.coreCtx);
				AddItemEffect(actor, i.GetItemEffect(_ctx.app.coreCtx), i.slot);
		    }
	    });

		actor.GetState().slot = profile.slot;

		var activeAbilities = new Dictionary<int, AbilityHeroRef>();
		var passiveAbilities = new List<AbilityHeroRef>();
		// Unknown ability ids are skipped. Active abilities are keyed by slot, so a later id with
		// the same slot replaces an earlier one.
		foreach(var abilityId in profile.abilities) {
			var ability = Reference.Find<AbilityHeroRef>(abilityId);
			if(null == ability) {
				continue;
			}
			if(ability.passive) {
				passiveAbilities.Add(ability);
			} else {
				activeAbilities [ability.slot] = ability;
			}
		}
		AddHeroAbilities(actor, activeAbilities, passiveAbilities);
	}

	/// <summary>
	/// A null attack does nothing. When the attack's XML defines an approach or hit profile, a new
	/// profile is built from the current one, overridden with the attack's values and written back
	/// through ref. The old profile and the parsed attack profile go back to the cache.
	/// </summary>
	private static void OverrideAttack(AttackRef attakReference,ref ActorApproachProfile approachProfile, ref ActorHitProfile hitProfile) {
		if (null != attakReference) {
			var attackNode = AbilityXmlHelper.Attack(attakReference.paramsXml);
			var attackProfile = AbilityXmlHelper.AttackProfile(attackNode, attakReference, attakReference.effects, false);
			if (null != attackProfile.approachProfile) {
				var toRemove = approachProfile;
				approachProfile = ObjectCache.New<ActorApproachProfile>(approachProfile).Override(attackProfile.approachProfile);
				ObjectCache.Delete(toRemove);
			}
			if (null != attackProfile.hitProfile) {
				var toRemove = hitProfile;
				hitProfile = ObjectCache.New<ActorHitProfile>(hitProfile).Override(attackProfile.hitProfile);
				ObjectCache.Delete(toRemove);
			}
			ObjectCache.Delete(attackProfile);
		}
	}

	/// <summary>
	/// attackId1 changes the primary profiles and attackId2 the secondary ones. An empty id, or one
	/// with no matching AttackRef, leaves that pair unchanged.
	/// </summary>
	private static void OverrideAttack(Actor actor, ClassRef reference) {
		var state = actor.GetState();
		OverrideAttack(
			(reference.attackId1.Length == 0) ? null : Reference.Find<AttackRef>(reference.attackId1),
			ref state.approachProfile,
			ref state.hitProfile
		);
		OverrideAttack(
			(reference.attackId2.Length == 0) ? null : Reference.Find<AttackRef>(reference.attackId2),
			ref state.approachProfile2,
			ref state.hitProfile2
		);
	}

	private void InitImmunity(Actor.State state, MutableActorConf conf, ActorSpawnProfile profile) {
		state.immunity = new ActorImmunity(state, conf, profile.ref_.immunity);
	}

	/// <summary>
	/// Returns null and creates nothing when the profile has no reference. Heroes get stats from
	/// the shared heroesLevel; monsters get stats from the current battle and event difficulty. The
	/// obstacle uses the spawn's x and z as its 2D position.
	/// </summary>
	private Actor AddActor(ActorSpawnProfile profile) {
		if(null != profile.ref_) {
			var actorsResolver = _ctx.processes.Get<ActorsResolver>();
			var actor = actorsResolver.CreateActor();
			var state = new Actor.State(actorsResolver, actor);
			actor.Add(state);
			var actorConf = new MutableActorConf();
			if(Team.HEROES == profile.team) {
				ActorConfCalculator.InitHeroConfByReference(profile.ref_, heroesLevel, out actorConf);
			} else {
				var battle = _ctx.currentBattle;
				ActorConfCalculator.InitMonsterConfByReference(profile.ref_, battle.battleRef, _ctx.eventDifficulty, out actorConf);
			}
			state.healer = profile.ref_.healer;
			state.autoAttackCooldownSec = profile.ref_.autoAttackCooldown;
			state.autoAttackDistance = profile.ref_.autoAttackDistance;
			state.targets = profile.ref_.targets;
			state.reference = profile.ref_;
			state.team = state.originTeam = profile.team;
			state.obstacle = new ObstaclePS(
				new UnityEngine.Vector2(profile.spawn.GetCfg().location.position.x, profile.spawn.GetCfg().location.position.z),
				profile.ref_.agentSize
			);

			InitImmunity(state, actorConf, profile);
			InitHitProfile(state, profile.ref_);
			InitApproachProfile(state, profile.ref_);			

			if(Team.HEROES == profile.team) {
				state.isControllable = true;
			}
			// The view must be registered before configuration, because the hero and monster steps
			// attach models, textures and VFX through actor.GetView().
			actorsResolver.AddActor(actor, InstantiateActor(profile));
			// The configuration path follows the reference type, not the team.
			if(profile.isHeroRef) {
				ConfigurateHero(actor, actorConf, profile);
			} else {
				ConfigurateMonster(actor, actorConf, profile);
			}
			SetFXs(profile.ref_, actor);
			actor.GetView().UpdateMeshSetup();
			// The conf is assigned last, so changes made to it by items during ConfigurateHero are
			// included.
			state.confMgr.conf = actorConf;
			return actor;
		}
		return null;
	}

	/// <summary>
	/// Returns true for passive references, after adding each passive buff to the actor's config
	/// manager. Returns false for active ones so that the caller registers them with the ability
	/// resolver.
	/// </summary>
	private bool AddPassiveEffect(Actor actor, AbilityRef reference, ActorAbilityProfile ability) {
		if (reference.passive) {
			if (null != ability.passiveBuff) {
				ability.passiveBuff.ForEach(m => actor.GetState().confMgr.AddModification(m));
			}
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Null or passive references give null. Monster abilities are auto-cast and keep the
	/// reference's skip-first-cast setting.
	/// </summary>
	public ActorAbilityProfile AddMonsterAbility(Actor actor, AbilityMonsterRef reference) {
		if (null != reference && !reference.passive) {
			var ability = ActorAbilityProfile.CreateInstance(reference);
			if (!AddPassiveEffect(actor, reference, ability)) {
				_ctx.processes.Get<ActorsResolver>().abilityResolver.AddAbility(ability, actor, reference.forCustomBehaviour);
				ability.skipFirstCast = reference.skipFirstCast;
				ability.autoCast = true;
			}
			return ability;
		}
		return null;
	}

	/// <summary>
	/// Slots 1 to 3 each get a button; empty slots show a locked placeholder. The x position is
	/// spacing + w/2 + (i-1)(w + spacing). With a resized width of 100 and a coefficient of 0.3,
	/// slots 1, 2 and 3 sit at x = 80, 210 and 340, and y = -30 - h/2. Buttons start hidden with
	/// sprites at half alpha, and button.id ties each button to the actor.
	/// </summary>
	public void AddHeroAbilities(Actor actor, Dictionary<int, AbilityHeroRef> activeAbilities, List<AbilityHeroRef> passiveAbilities) {
		passiveAbilities.ForEach(p => {
			var ability = ActorAbilityProfile.CreateInstance(p);
			AddPassiveEffect(actor, p, ability);
		});
		//cached
		for (int i = 1; i <= 3; ++i) {
			var K = _ctx.app.quality.CombatUIScale;
			if (activeAbilities.ContainsKey(i)) {
				var ability = ActorAbilityProfile.CreateInstance(activeAbilities [i]);
				var button = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "AbilityButton").GetComponent<AbilityButton>();
				button.SetSize(button.CurrentSize() * (1f + AbilityButton.spacingCoefficient));
				button.transform.localScale = new UnityEngine.Vector3(K, K, 1);
				float abSizeX = button.CurrentSize().x;
				float spacing = abSizeX * AbilityButton.spacingCoefficient;
				button.transform.parent = abilitiesAnchor.transform;
				button.transform.localPosition = new UnityEngine.Vector3(
						(spacing + abSizeX / 2f) + (i - 1) * (abSizeX + spacing),
						-spacing - button.CurrentSize().y / 2f,
						100
					);
				button.SetAbility(activeAbilities [i].iconPrefabName, activeAbilities[i].draggable, false);
				button.id = actor.idInt;
				button.visible = false;
				ability.uiButton = button;
				ability.autoCast = false;
				var sprites = button.GetComponentsInChildren<PackedSprite>();
				foreach (var sprite in sprites) {
					var color = sprite.Color;
					color.a = 0.5f;
					sprite.Color = color;
				}
				_ctx.processes.Get<ActorsResolver>().abilityResolver.AddAbility(ability, actor, false);
			} else {
				// Placeholder buttons show the icon from the hero class's cachedAbilities at this
				// slot, so the reference must be a ClassHeroRef with an entry for i. The
				// placeholder is registered only when the resolver is an AbilityResolver.
				var heroReference = actor.GetState().reference as ClassHeroRef;
				var button = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "AbilityButton").GetComponent<AbilityButton>();
				button.SetSize(button.CurrentSize() * (1f + AbilityButton.spacingCoefficient));
				button.transform.localScale = new UnityEngine.Vector3(K, K, 1);
				float abSizeX = button.CurrentSize().x;
				float spacing = abSizeX * AbilityButton.spacingCoefficient;
				button.transform.parent = abilitiesAnchor.transform;
				button.transform.localPosition = new UnityEngine.Vector3(
					(spacing + abSizeX / 2f) + (i - 1) * (abSizeX + spacing),
					-spacing - button.CurrentSize().y / 2f,
					100
					);
				button.SetAbility(heroReference.cachedAbilities[i].iconPrefabName, false, true);
				button.visible = false;
				button.Lock();

				if (_ctx.processes.Get<ActorsResolver>().abilityResolver is AbilityResolver)
				{
					(_ctx.processes.Get<ActorsResolver>().abilityResolver as AbilityResolver).AddEmptyAbility(button, actor);
				}
			}
		}
	}

	/// <summary>
	/// Adds an ability during a fight. An unknown id does nothing, and a passive ability only
	/// applies its buffs. The button uses a fixed 0.3 scale and the reference's own slot for its
	/// position.
	/// </summary>
	public void AddHeroAbility(Actor actor, String abilityId) {
		var reference = Reference.Find<AbilityHeroRef>(abilityId);
		if(null != reference) {
			var ability = ActorAbilityProfile.CreateInstance(reference);
			if(!AddPassiveEffect(actor, reference, ability)) {
				//no cached abilities for rea time addition, i.e.
				var K = _ctx.app.quality.CombatUIScale;
				var scale = 0.3f;
				var button = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "AbilityButton").GetComponent<AbilityButton>();
				button.SetSize(button.CurrentSize()*(1f + scale));
				button.transform.localScale = new UnityEngine.Vector3(K, K, 1);
				float buttonSizeX = button.CurrentSize().x;
				float spacing = buttonSizeX*scale;
				button.transform.parent = abilitiesAnchor.transform;
				button.transform.localPosition = new UnityEngine.Vector3(
					(spacing + buttonSizeX / 2f) + (reference.slot - 1)*(buttonSizeX + spacing),
					-spacing - button.CurrentSize().y/2f,
					100
					);
				button.SetAbility(reference.iconPrefabName, reference.draggable, false);
				button.id = actor.idInt;
				button.visible = false;
				ability.uiButton = button;
				ability.autoCast = false;
				var sprites = button.GetComponentsInChildren<PackedSprite>();
				foreach(var sprite in sprites) {
					var color = sprite.Color;
					color.a = 0.5f;
					sprite.Color = color;
				}
				_ctx.processes.Get<ActorsResolver>().abilityResolver.AddAbility(ability, actor, false);
			}
		}
	}

	private void AddItemEffect(Actor actor, ActorItemEffectProfile effectProfile, ItemSlot slot) {
		if (null != effectProfile) {
			effectProfile.Apply(actor, _ctx.processes.Get<ActorsResolver>(), slot);
		}
	}

	/// <summary>
	/// Each extra model is attached to the actor's view at its dummy point. The flag chooses which
	/// prefab set to load from.
	/// </summary>
	private void AddExtraModels(Actor actor, List<ExtraModelData> extraModels, bool forMonster) {
		foreach (var model in extraModels) {
			var modelPrefab = ActorViewHelper.GetModelPrefab(model.prefabName, forMonster);
			actor.GetView().SetModel(modelPrefab, model.dummyType, model.vfxRef);
		}
	}

	/// <summary>
	/// Turns the hero slot (-1..-4) into a profile slot of 1..4. Only the preview hero object
	/// itself, compared by reference, uses the preview items.
	/// </summary>
	public Actor AddHero(Hero hero, Spawn spawnPoint) {
		var heroReference = Reference.Find<ClassHeroRef>(hero.refId);
		var profile = new ActorSpawnProfile
		{
			spawn = spawnPoint,
			team = Team.HEROES,
			ref_ = heroReference,
			slot = -hero.slot,
			abilities = hero.abilities_v2,
		};
		if (hero == previewHero)
		{
			profile.items = previewHeroItems;
		}
		return AddActor(profile);
	}

	/// <summary>
	/// Returns null while a resurrection is already running or the dungeon has failed. Otherwise it
	/// removes the corpse and respawns the hero at the first resurrection spawn of the current
	/// room. The hero is then held in a 3-second idle resurrect stun, hidden underground, ignored
	/// by aggro and immune to HP changes while it moves into view.
	/// </summary>
	public Actor ResurrectHero(Hero hero) {
		DungeonEventsResolver dungeonEvents = _ctx.processes.Get<DungeonEventsResolver>();
		if(!dungeonEvents.isRessurect && !dungeonEvents.isFail){
			var resurrectionSpawns = _ctx.processes.Get<DungeonFlowResolver>().GetResurrectionFormationForCurrentRoom();
			_ctx.processes.Get<ActorsResolver>().RemoveHeroCadavre(hero);
			var heroActor = AddHero(hero, resurrectionSpawns[0]);
			heroActor.GetState().stunProfile = new ActorStunProfile
			{
				rate = 1f, type = ActorStunProfile.Type.RESURRECT,
				animProfile = new ActorAnimationProfile{ animationName = "idle1", time = 3.0f}
			};
			heroActor.GetView().HideUnderGround(true);
			heroActor.GetState().invisibleForAggroList = true;
			heroActor.GetState().movingToVisibleArea = true;
			heroActor.GetState().immunity.forChangeHp = true;
			return heroActor;
		}
		return null;

	}

	private void SetFXs(ClassRef reference, Actor actor) {
		foreach (var fX in reference.FXsParsed) {
			var fXPrefab = DungeonUtils.LoadFXPrefab(fX.prefabName);
			actor.GetView().AddVFX(fXPrefab, fX.dummyType);
		}
	}

	/// <summary>
	/// Setting Renderer.material gives this actor its own material instance, so the texture
	/// override affects only this monster.
	/// </summary>
	private void SetMonsterView(ClassMonsterRef reference, Actor actor) {
		AddExtraModels(actor, reference.extraModelsParsed, true);
		if (reference.texture.Length != 0) {
			var skinedMeshRenderer = actor.GetView().go.GetComponentInChildren<UnityEngine.SkinnedMeshRenderer>();	
			var texture = _ctx.processes.Get<DungeonPrecacheResolver>().CreateTexture(reference.texture);
			skinedMeshRenderer.material.mainTexture = texture;
		}
	}

	/// <summary>
	/// A null list is skipped, as are entries whose ability cannot be found. Each added ability's
	/// auto-cast settings are then overridden by its entry.
	/// </summary>
	private void AddExtraMonsterAbilities(Actor actor, List<ClassMonsterRef.Ability> extraAbilities) {
		if (null == extraAbilities) {
			return;
		}
		extraAbilities.ForEach(a => {
			var monsterAbility = AbilityMonsterRef.Find(a.refId, true);
			if (null != monsterAbility) {
				var ability = AddMonsterAbility(actor, monsterAbility);
				ActorXmlHelper.OverrideAbilityAutoCast(ability, a);
			}
		});
	}

	/// <summary>
	/// Monster profiles carry no items, abilities or slot. Their stats come from the current battle
	/// in AddActor.
	/// </summary>
	public Actor AddMonster(Spawn spawnPoint, ClassMonsterRef reference, int level) {
		var profile = new ActorSpawnProfile
		{
			spawn = spawnPoint,
			team = Team.MONSTERS,
			ref_ = reference,
		};
		return AddActor(profile);
	}

	/// <summary>
	/// Input for AddActor. items and abilities are used only for heroes. isHeroRef is derived from
	/// the reference type, and its setter is a no-op.
	/// </summary>
	private class ActorSpawnProfile {
		public Spawn spawn;
		public Team team;
		public ClassRef ref_;
		public List<IEquippable> items;
		public List<string> abilities;
		public int slot;
		public bool isHeroRef {
			get { return ref_ is ClassHeroRef; }
			set {}
		}
	};

	[Debug("dungeon")]
	private UnityEngine.GameObject _abilitiesAnchor;

	private DungeonContext _ctx;
	/// <summary>
	/// -1 means heroesLevel has not been computed yet.
	/// </summary>
	private int _heroesLevel = -1;
}

/*
 * Supplies scripted tutorial combats in place of normal ones. The constructor caches the stage
 * config, room, tutorial and resolvers. GetPrespawnSequence and GetCombatSequence choose an action
 * graph from the tutorial stage and dungeon stage, and return null when none applies. All graphs
 * share one CustomCombatState. Early steps fill in its actor handlers and later steps read them,
 * so steps must run in the order built. Stage 1 combat 1 plays the intro movie with a
 * field-of-view ease. Stage 1 combat 2 teaches attacking, healing by a rescued hero and using an
 * ability. Stage 4 combats turn on god mode and then run the normal combat process.
 */
using Zenmetor.Localization;

public class Dungeon_TutorialCustomCombat : DungeonSpawnResolver.ICustomCombat
{
	private DungeonContext _ctx;

	private DungeonSpawnResolver _spawnResolver;

	private CombatInputResolver _inputResolver;

	private ActorsResolver _resolver;

	private CustomCombatState _state = new CustomCombatState();

	/// <summary>
	/// Handlers are created up front so tips and waits can be built holding them before any actor
	/// is known; steps assign .actor while running.
	/// </summary>
	public class CustomCombatState
	{
		public SimpleActorHandler firstHero = new SimpleActorHandler();

		public SimpleActorHandler secondHero = new SimpleActorHandler();

		public SimpleActorHandler monster = new SimpleActorHandler();

		public SimpleActorHandler bossFighter = new SimpleActorHandler();

		public CombatStage stage;

		public CombatStage.Configuration combat;

		public ActorModification bossFighterMod;

		public DungeonRoom room;

		public Tutorial tutorial;

		/// <summary>
		/// Speed override added while the rescued hero runs in and removed in UnlockSecondHero.
		/// </summary>
		public ActorModification speedModForSecondHero;
	}

	public Dungeon_TutorialCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
	{
		_ctx = ctx;
		_state.stage = stage;
		_state.combat = stage.GetCfg();
		_state.room = room;
		_state.tutorial = _ctx.app.coreCtx.tutorial;
		_spawnResolver = _ctx.processes.Get<DungeonSpawnResolver>();
		_inputResolver = _ctx.processes.Get<CombatInputResolver>();
		_resolver = _ctx.processes.Get<ActorsResolver>();
	}

	public float GetCombatProgress()
	{
		return 0f;
	}

	public GameAction GetPrespawnSequence()
	{
		// Only stage 1 combat 2 has a custom prespawn; every other case returns null.
		if (_state.combat.tutorial.stage == Tutorial.Stage.STAGE_1_DUNGEON && _state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_2)
		{
			return CreatePrespawnStage1Combat2Action(false);
		}
		return null;
	}

	public GameAction GetCombatSequence()
	{
		if (_state.combat.tutorial.stage == Tutorial.Stage.STAGE_1_DUNGEON)
		{
			if (_state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_1)
			{
				return CreateStage1Combat1Action();
			}
			if (_state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_2)
			{
				return CreateStage1Combat2Action();
			}
		}
		else if (_state.combat.tutorial.stage == Tutorial.Stage.STAGE_4_DUNGEON)
		{
			if (_state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_1)
			{
				return CreateStage4Combat1Action();
			}
			if (_state.combat.tutorial.dungeonStage == Tutorial.DungeonStage.COMBAT_2)
			{
				return CreateStage4Combat2Action();
			}
		}
		return null;
	}

	public GameAction CreateStage4Combat1Action()
	{
		return new ActionSequence(new ActionCall(delegate
		{
			_ctx.processes.Get<ActorsResolver>().godMode = true;
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._6_BATTLE_1);
			// allMonsters must be non-empty when this step runs.
			_state.monster.actor = _resolver.allMonsters[0];
		}), new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, delegate(Actor a)
		{
			// Every hero except the purchased one is locked, leaving it the only actor during the
			// tip; the step after the tip unlocks those same heroes.
			if (a.GetState().reference.id != _state.tutorial.GetCfg().heroPurchased.refId)
			{
				_ctx.processes.Get<ActorsResolver>().TotalLockHero(a);
			}
			else
			{
				_state.firstHero.actor = a;
			}
		}), GetStartAttackTipAction(Strings.GetString("Tutorial second dungeon start - title"), Strings.GetString("Tutorial second dungeon start - tip"), string.Empty, _state.firstHero, _state.monster), new ActionCall(delegate
		{
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._5_2_RANGER);
		}), new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, delegate(Actor a)
		{
			if (a.GetState().reference.id != _state.tutorial.GetCfg().heroPurchased.refId)
			{
				_ctx.processes.Get<ActorsResolver>().TotalUnLockHero(a);
			}
		}), _spawnResolver.GenerateProcessCombat(_state.stage, _state.combat));
	}

	public GameAction CreateStage4Combat2Action()
	{
		return new ActionSequence(new ActionCall(delegate
		{
			_ctx.processes.Get<ActorsResolver>().godMode = true;
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._7_BATTLE_2);
		}), _spawnResolver.GenerateProcessCombat(_state.stage, _state.combat));
	}

	public GameAction CreatePrespawnStage1Combat2Action(bool custom)
	{
		return new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room, custom));
	}

	/// <summary>
	/// Freezes the first hero and hides its icons. Then builds the rescue hero from the tutorial
	/// config and spawns it at the room's first "E" wave spawn. It is uncontrollable, heading into
	/// the visible area, with speed assigned to 12 until UnlockSecondHero.
	/// </summary>
	private void SpawnSecondHero()
	{
		ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
		_state.firstHero.actor.GetState().isControllable = false;
		_state.firstHero.actor.GetView().iconsEnabled = false;
		resolver.UpdateFilters(_state.firstHero.actor);
		Hero hero = new Hero();
		hero.Configure(_state.tutorial.GetCfg().heroForRescue);
		Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyWaveSpawnsForSpecifiedRoom(_state.room, "E");
		_state.secondHero.actor = _ctx.processes.Get<ActorsSpawner>().AddHero(hero, spawns[0]);
		Actor.State state = _state.secondHero.actor.GetState();
		state.isControllable = false;
		state.movingToVisibleArea = true;
		_state.secondHero.actor.GetView().iconsEnabled = false;
		_state.speedModForSecondHero = new ActorModification(ActorProperty.SPEED, ActorOperator.ASSIGN, 12f);
		state.confMgr.AddModification(_state.speedModForSecondHero);
	}

	/// <summary>
	/// Sends the second hero straight to the first "Tutorial" prespawn location. A one-point path
	/// on the ground plane (Y dropped) is used, and the same point is set as its target position.
	/// </summary>
	private void MoveSecondHero()
	{
		Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyPreSpawnsForSpecifiedRoom(_state.room, "Tutorial");
		UnityEngine.Vector3 position = spawns[0].GetCfg().location.position;
		System.Collections.Generic.List<UnityEngine.Vector2> path = new System.Collections.Generic.List<UnityEngine.Vector2>();
		path.Add(UnityUtils.CutYAxis(position));
		_state.secondHero.actor.GetAutopilot().ForceMove(path);
		_state.secondHero.actor.GetState().targetPosition = UnityUtils.CutYAxis(position);
	}

	/// <summary>
	/// Resolves the first hero by the tutorial's configured id. LockFirstHero calls this, so the
	/// handler is set before later steps use it.
	/// </summary>
	private void SetFirstHero()
	{
		_state.firstHero.actor = _resolver.ActorByRefId(_ctx.app.coreCtx.tutorial.GetCfg().heroFirstId);
	}

	/// <summary>
	/// Puts the actor under resolver control, hides its icons, removes player control and refreshes
	/// filters; TotalUnLockHero reverses each flag.
	/// </summary>
	private void TotalLockHero(Actor actor)
	{
		actor.GetState().underResolverControl = true;
		actor.GetView().iconsEnabled = false;
		actor.GetState().isControllable = false;
		_resolver.UpdateFilters(actor);
	}

	private void TotalUnLockHero(Actor actor)
	{
		actor.GetState().underResolverControl = false;
		actor.GetView().iconsEnabled = true;
		actor.GetState().isControllable = true;
		_resolver.UpdateFilters(actor);
	}

	/// <summary>
	/// Turns on god mode and puts the first hero under resolver control with icons hidden; its
	/// isControllable flag is left as it was.
	/// </summary>
	private void LockFirstHero()
	{
		ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
		resolver.godMode = true;
		SetFirstHero();
		_state.firstHero.actor.GetState().underResolverControl = true;
		_state.firstHero.actor.GetView().iconsEnabled = false;
	}

	/// <summary>
	/// Ends the run-in: stops visible-area movement, grants control, drops the speed override and
	/// turns both heroes to face each other by obstacle position.
	/// </summary>
	private void UnlockSecondHero()
	{
		Actor.State state = _state.secondHero.actor.GetState();
		state.movingToVisibleArea = false;
		state.underResolverControl = true;
		state.isControllable = true;
		state.confMgr.RemoveModification(_state.speedModForSecondHero);
		_state.secondHero.actor.GetView().LookAt2DPosition(_state.firstHero.actor.GetState().obstacle.position);
		_state.firstHero.actor.GetView().LookAt2DPosition(_state.secondHero.actor.GetState().obstacle.position);
		_ctx.processes.Get<ActorsResolver>().UpdateFilters(_state.secondHero.actor);
		GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._2_CONTROLS_HEAL);
	}

	/// <summary>
	/// Freezes time with timeScale 0 while the first hero is selected; the ability step group keeps
	/// it frozen, and the step after it restores 1.
	/// </summary>
	private void SelectFirstHero()
	{
		_state.firstHero.actor.GetView().iconsEnabled = true;
		_ctx.processes.Get<CombatInputResolver>().selectedActor = _state.firstHero.actor;
		UnityEngine.Time.timeScale = 0f;
		GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._3_CONTROLS_ABILITY);
	}

	public GameAction CreateStage1Combat1Action()
	{
		// The intro plays in the current room while the next combat stage's prespawn is set up in
		// the room next to it.
		CombatStage nextStage = _ctx.processes.Get<DungeonStagesResolver>().GetNextCombatStage();
		DungeonFlowResolver flow = _ctx.processes.Get<DungeonFlowResolver>();
		UnityEngine.Camera cam = _ctx.processes.Get<DungeonCameraController>().mainCamera;
		ActionSequence seq = new ActionSequence();
		seq.Add(new ActionCall(delegate
		{
			LockFirstHero();
			_ctx.processes.Get<CombatInputResolver>().inputMode = CombatInputResolver.InputMode.TUTORIAL_INTRO;
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._0_5_MOVIE_START);
		}));
		seq.Add(new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(nextStage.GetCfg(), flow.GetRoomNextToCurrent(), true)));
		ActionAccord accord = new ActionAccord();
		accord.Add(new ActionCall(delegate
		{
			_ctx.app.soundManager.PlayMusicByID("BattleIntroMusic");
		}));
		accord.Add(new ActorActionPlayAnimationEntirely(_resolver, _state.firstHero, "intro"));
		accord.Add(flow.GetRoomCameraAnimationAction(flow.GetCurrentRoom(), DungeonAction_AnimateRoomCamera.Direction.IntroTutorial));
		// Example: FOV holds at 46.6 for 24.7 - 5 = 19.7 s, then drops at (46.6 - 37 + 0.5) / 5 =
		// 2.02 per second. It therefore reaches 37 after about 4.75 s, inside the last 5 s.
		float startFOV = 46.6f;
		float defaultFOV = 37f;
		float animationDuration = 24.7f;
		float remainingTimeBeforeAnimationEnd = 5f;
		float speed = (startFOV - defaultFOV + 0.5f) / remainingTimeBeforeAnimationEnd;
		ActionSequence dafaultFovSettingSequence = new ActionSequence();
		dafaultFovSettingSequence.Add(new ActionCall(delegate
		{
			cam.fov = startFOV;
		}));
		dafaultFovSettingSequence.Add(new ActionDelaySec(animationDuration - remainingTimeBeforeAnimationEnd));
		dafaultFovSettingSequence.Add(new ActionTrigger(delegate
		{
			// Returning true ends the step once FOV is at or below 37; the clamp below keeps the
			// last frame's subtraction from overshooting.
			if (defaultFOV >= cam.fov)
			{
				return true;
			}
			cam.fov -= speed * UnityEngine.Time.deltaTime;
			if (defaultFOV > cam.fov)
			{
				cam.fov = defaultFOV;
			}
			return false;
		}));
		// Music, the first hero's intro animation, the room camera and this FOV sequence all run
		// together in the accord.
		accord.Add(dafaultFovSettingSequence);
		seq.Add(accord);
		seq.Add(new ActionCall(delegate
		{
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._0_9_MOVIE_FINISH);
		}));
		return seq;
	}

	public GameAction CreateStage1Combat2Action()
	{
		ActionSequence seq = new ActionSequence();
		seq.Add(new ActionWait1Frame());
		seq.Add(new ActionCall(delegate
		{
			LockFirstHero();
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._1_CONTROLS_ATTACK);
			_state.monster.actor = _resolver.allMonsters[0];
			_ctx.app.soundManager.PlayMusicByID("BattleMusic");
		}));
		seq.Add(new ActionCall(delegate
		{
			PlayHavenHandler.Handle_TutorialStart();
		}));
		// The handlers get their actors from the step above before this tip step runs.
		seq.Add(GetStartAttackTipAction(Strings.GetString("Tutorial attack tip - title"), Strings.GetString("Tutorial attack tip"), string.Empty, _state.firstHero, _state.monster));
		seq.Add(new ActionCall(delegate
		{
			// Prespawned monsters get AI only after the attack tip; the first hero is then
			// released from resolver control.
			_spawnResolver.EnableAIForRecentPrespawns();
			_spawnResolver.ClearRecentPrespawnsList();
			_state.firstHero.actor.GetState().underResolverControl = false;
		}));
		seq.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
		seq.Add(new ActionCall(delegate
		{
			SpawnSecondHero();
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._1_1_CONTROLS_ATTACK);
		}));
		seq.Add(new ActionWait1Frame());
		seq.Add(new ActionWait1Frame());
		seq.Add(new ActionCall(delegate
		{
			MoveSecondHero();
		}));
		ActionAccord accord = new ActionAccord();
		// The meteor trail plays while the second hero is still moving to its spot.
		accord.Add(new DungeonAction_TutorialMeteorTrail(_ctx, _state));
		accord.Add(new DungeonAction_ActorWaitFinishMoving(_ctx, _state.secondHero));
		seq.Add(accord);
		seq.Add(new ActionCall(delegate
		{
			UnlockSecondHero();
		}));
		// With isTargetStrict, only the second hero attacking the first hero completes the wait;
		// the tip shows the rescue hero's portrait.
		seq.Add(GetStartAttackTipAction(Strings.GetString("Tutorial heal tip - title"), Strings.GetString("Tutorial heal tip"), _state.tutorial.GetCfg().heroForRescue.refId, _state.secondHero, _state.firstHero, true));
		seq.Add(new DungeonAction_ActorWaitAttackFinished(_ctx, _state.secondHero));
		seq.Add(new ActionCall(delegate
		{
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._2_1_CONTROLS_HEAL);
			_state.firstHero.actor.GetState().isControllable = true;
			_state.secondHero.actor.GetState().underResolverControl = false;
			_resolver.UpdateFilters(_state.firstHero.actor);
		}));
		// customWaves needs at least two entries; the second wave is spawned only when non-null,
		// and the step waits for its first monster id.
		CombatStage.Spawn spawn = _state.combat.customWaves[1];
		if (spawn != null)
		{
			string id = DungeonSpawnResolver.GetMonsterId(spawn.monsterIds[0]);
			seq.Add(_spawnResolver.GenerateSpawnSequence(_state.room, spawn));
			seq.Add(new DungeonAction_WaitActorWithId(_ctx, id, delegate(Actor actor)
			{
				_state.monster.actor = actor;
				// The spawned monster starts at half its max HP; for example, max 80 gives 40.
				actor.GetState().hp = actor.GetState().conf.maxHP / 2f;
			}));
			seq.Add(new DungeonAction_ActorWaitAttackFinished(_ctx, _state.monster));
		}
		seq.Add(new ActionCall(delegate
		{
			SelectFirstHero();
		}));
		ActionWaitFirst first = new ActionWaitFirst();
		ShowTipAction.Profile tipProfile = new ShowTipAction.Profile(_ctx.app.uiCamera, ShowTipAction.Profile.Behaviour.DESTROY_BY_CALL);
		tipProfile.title = Strings.GetString("Tutorial ability using tip - title");
		tipProfile.description = Strings.GetString("Tutorial ability using tip");
		first.Add(new ShowTipAction(_ctx.app, tipProfile));
		first.Add(new ActionTutorialFinger(_ctx.app, new ActionTutorialFinger.Params(_ctx.app.uiCamera, _ctx.processes.Get<ActorsSpawner>().firstAbilityPosition)));
		first.Add(new DungeonAction_ActorWaitApplyAbility(_ctx, _state.firstHero));
		// Each update while the group waits, time stays frozen and the first hero is re-selected
		// if the player picked another actor.
		first.Add(new ActionCallUpdate(delegate
		{
			UnityEngine.Time.timeScale = 0f;
			if (_state.firstHero.actor != _inputResolver.selectedActor)
			{
				_inputResolver.selectedActor = _state.firstHero.actor;
			}
		}));
		seq.Add(first);
		seq.Add(new ActionCall(delegate
		{
			// Time scale returns to 1 once the ability group ends, and the rescued hero's icons
			// are shown.
			UnityEngine.Time.timeScale = 1f;
			_state.secondHero.actor.GetView().iconsEnabled = true;
		}));
		seq.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
		seq.Add(new ActionCall(delegate
		{
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._3_1_CONTROLS_ABILITY);
		}));
		ShowTipAction.Profile finishTipProfile = new ShowTipAction.Profile(_ctx.app.uiCamera, ShowTipAction.Profile.Behaviour.DESTROY_BY_TOUCH);
		finishTipProfile.title = Strings.GetString("Tutorial first dungeon finished - title");
		finishTipProfile.description = Strings.GetString("Tutorial first dungeon finished - tip");
		finishTipProfile.portraitRefID = _state.tutorial.GetCfg().heroFirstId;
		seq.Add(new ShowTipAction(_ctx.app, finishTipProfile));
		seq.Add(new ActionDelaySec(2f));
		seq.Add(_spawnResolver.GenerateEndOfCombat());
		return seq;
	}

	/// <summary>
	/// Builds a tip with title, description and an optional portrait (an empty heroRefId_ skips
	/// it). It adds a finger pointing from fromActor toward toActor and a wait for fromActor to
	/// start an attack, on toActor only when isTargetStrict is set.
	/// </summary>
	private GameAction GetStartAttackTipAction(string title_, string description_, string heroRefId_, SimpleActorHandler fromActor, SimpleActorHandler toActor, bool isTargetStrict = false)
	{
		ActionWaitFirst waitFirst = new ActionWaitFirst();
		ShowTipAction.Profile tipProfile = new ShowTipAction.Profile(_ctx.app.uiCamera, ShowTipAction.Profile.Behaviour.HIDE_BY_TOUCH);
		tipProfile.title = title_;
		tipProfile.description = description_;
		if (0 < heroRefId_.Length)
		{
			tipProfile.portraitRefID = heroRefId_;
		}
		waitFirst.Add(new ShowTipAction(_ctx.app, tipProfile));
		waitFirst.Add(new ActionTutorialFinger(_ctx.app, new ActionTutorialFinger.Params(_ctx.app.uiCamera, fromActor)
		{
			finishPosHandler = toActor,
			camera3d = _ctx.processes.Get<DungeonCameraController>().mainCamera,
			autoHide = true
		}));
		if (isTargetStrict)
		{
			waitFirst.Add(new DungeonAction_ActorWaitAttackStarted(_ctx, fromActor, toActor));
		}
		else
		{
			waitFirst.Add(new DungeonAction_ActorWaitAttackStarted(_ctx, fromActor));
		}
		return waitFirst;
	}
}

/*
 * Holds the tutorial half of the fire lord combat. InitTutorialState creates the tutorial state
 * only when the stage configuration has a tutorial section, and the other methods here rely on it
 * existing. The prespawn adds a fully upgraded friendly hero run by the resolver to fight the
 * boss. The begin sequence locks the player's heroes, shows dialogue tips and waits for the first
 * ability step. The end sequence hands the heroes back to the resolver and shows a closing tip.
 */
using UnityEngine;
using static Tutorial;
using Zenmetor.Localization;

public partial class Dungeon_FirelordCustomCombat : ActionCreator, DungeonSpawnResolver.ICustomCombat
{
	private void InitTutorialState()
	{
		if (null != _state.combat.tutorial)
		{
			_tutorialState = new Dungeon_TutorialCustomCombat.CustomCombatState();
			_tutorialState.combat = _state.combat;
			_tutorialState.room = _state.room;
			_tutorialState.tutorial = _ctx.app.coreCtx.tutorial;
		}
	}

	private GameAction GetTutorialPrespawn()
	{
		ActionSequence sequence = new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(
			_state.combat, _state.room, true));

		sequence.Add(new ActionCall(() => {
			_tutorialState.bossFighterMod = new ActorModification(ActorProperty.CASTRATE, ActorOperator.ASSIGN, 0);
			Hero hero = new Hero();
			hero.Configure(_tutorialState.tutorial.GetCfg().heroForBossCombat);
			SkillsTreeCalculator sc = new SkillsTreeCalculator(hero);
			sc.FullUpgrade(_ctx.app.coreCtx);
			// The hero is placed on the first spawn tagged for the tutorial in this room, so at
			// least one such spawn must exist.
			Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyPreSpawnsForSpecifiedRoom(_state.room, "Tutorial");
			_tutorialState.bossFighter.actor = _ctx.processes.Get<ActorsSpawner>().AddHero(hero, spawns[0]);

			Actor.State state = _tutorialState.bossFighter.actor.GetState();
			state.isControllable = false;
			state.underResolverControl = true;

			// The hero starts on HEROES_FRIENDS; the begin sequence later moves both team fields
			// to HEROES, and UpdateFilters is called after each change.
			state.team = state.originTeam = Team.HEROES_FRIENDS;

			state.confMgr.AddModification(_tutorialState.bossFighterMod);
			state.confMgr.CommitModifications();
			// A huge auto-attack distance and zero cooldown let the scripted hero attack from any
			// range without a pause.
			state.autoAttackDistance = 100000;
			state.autoAttackCooldownSec = 0;
			state.confMgr.AddModification(new ActorModification(ActorProperty.MAGIC_DAMAGE, ActorOperator.ABSOLUT, 30));
			_ctx.processes.Get<ActorsResolver>().UpdateFilters(_tutorialState.bossFighter.actor);
		}));
		return sequence;
	}

	private GameAction GetTutorialCombatSequenceBegin()
	{
		ActionSequence action = new ActionSequence();

		// Every player hero is locked before the first tip and unlocked only after the
		// drag-and-drop step ends.
		action.Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, delegate(Actor a) {
			_ctx.processes.Get<ActorsResolver>().TotalLockHero(a);
			Debug.Log(a.GetState().reference.id);
		}));

		action.Add(new ActionCall(() => {
			Actor.State actorState = _tutorialState.bossFighter.actor.GetState();
			actorState.team = actorState.originTeam = Team.HEROES;
			_ctx.processes.Get<ActorsResolver>().UpdateFilters(_tutorialState.bossFighter.actor);
			// Moves the helper hero to the player's team and turns on the resolver's god mode
			// before the first dialogue.
			_ctx.processes.Get<ActorsResolver>().godMode = true;
			GameAnalytics.Log_TUTORIAL_ACTION(TutorialEvent._8_BOSS_DIALOGUE_1);
		}));
		ShowTipAction.Profile profile1 = new ShowTipAction.Profile(_ctx.app.uiCamera);
		profile1.title = Strings.GetString("Tutorial boss fighter cue - title");
		profile1.description = Strings.GetString("Tutorial boss fighter cue");
		profile1.portraitRefID = _tutorialState.tutorial.GetCfg().heroForBossCombat.refId;
		action.Add(new ShowTipAction(_ctx.app, profile1));

		action.Add(new ActionCall(() => {
			GameAnalytics.Log_TUTORIAL_ACTION(TutorialEvent._9_BOSS_DIALOGUE_2);
		}));

		ShowTipAction.Profile profile2 = new ShowTipAction.Profile(_ctx.app.uiCamera);
		profile2.title = Strings.GetString("Tutorial Firelord cue - title");
		profile2.description = Strings.GetString("Tutorial Firelord cue");
		profile2.portraitTexturePath = App.uiTexturesPath + "Heroes/Firelord";
		action.Add(new ShowTipAction(_ctx.app, profile2));

		action.Add(new ActionCall(() => {
			_ctx.processes.Get<CombatInputResolver>().selectedActor = _tutorialState.bossFighter.actor;
			GameAnalytics.Log_TUTORIAL_ACTION(TutorialEvent._10_BOSS_AOE);
		}));

		// -------
		// Tutorial AOE ablitiy  
		ShowTipAction.Profile profile3 = new ShowTipAction.Profile(_ctx.app.uiCamera, ShowTipAction.Profile.Behaviour.HIDE_BY_TOUCH);
		profile3.title = Strings.GetString("Tutorial drag&drop description - title");
		profile3.description = Strings.GetString("Tutorial drag&drop description");

		// The first of the three branches to finish ends this step: the touch-dismissed tip, the
		// finger hint, or the check for the correct first ability.
		ActionWaitFirst waitComplex = new ActionWaitFirst();
		waitComplex.Add(new ShowTipAction(_ctx.app, profile3));

		ActionTutorialFinger.Params fingerParams = new ActionTutorialFinger.Params(_ctx.app.uiCamera,
		                                                                           _ctx.processes.Get<ActorsSpawner>().firstAbilityPosition);
		fingerParams.camera3d = _ctx.processes.Get<DungeonCameraController>().mainCamera;
		// The finger hint ends at the boss, starting from the first ability slot.
		fingerParams.finishPosHandler = _state.boss;
		fingerParams.autoHide = true;
		waitComplex.Add(new ActionTutorialFinger(_ctx.app, fingerParams));

		waitComplex.Add(new DungeonAction_TutorialBossFighterCorrectStartAbility(_ctx, _tutorialState, _state));

		action.Add(waitComplex);

		// Unlock hero cast other abilities
		action.Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, delegate(Actor a) {
			_ctx.processes.Get<ActorsResolver>().TotalUnLockHero(a);
		}));

		action.Add(new DungeonAction_ActorWaitInjuring(_ctx, _state.boss, true)); // Skip fire breath

		return action;																										  
	}

	private GameAction GetTutorialCombatSequenceEnd()
	{
		ActionSequence action = new ActionSequence();
		
		action.Add(new ActionCall(() => {
			_ctx.processes.Get<CombatInputResolver>().selectedActor = null;
			// Clears the selection and the last pressed button so no tutorial input is left over
			// after the fight.
			ButtonProcessor.lastPressedButton = null;
			GameAnalytics.Log_TUTORIAL_ACTION(TutorialEvent._11_BOSS_DEAD);
		}));
	
		// Every hero is put back under resolver control and made uncontrollable before the
		// six-second delay.
		action.Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, delegate(Actor a) {
			a.GetState().underResolverControl = true;
			a.GetState().isControllable = false;
			_ctx.processes.Get<ActorsResolver>().UpdateFilters(a);
		}));
		
		// Wait while hero's will be running to the portal
		action.Add(new ActionDelaySec(6));
		
		ShowTipAction.Profile profile4 = new ShowTipAction.Profile(_ctx.app.uiCamera);
		profile4.title = Strings.GetString("Tutorial boss fighter cue 2- title");
		profile4.description = Strings.GetString("Tutorial boss fighter cue 2");
		profile4.portraitRefID = _tutorialState.tutorial.GetCfg().heroForBossCombat.refId;
		action.Add(new ShowTipAction(_ctx.app, profile4));

		return action;
	}

}

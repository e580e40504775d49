/*
 * Drives the fire lord boss combat for the dungeon spawn resolver in a normal or a tutorial mode,
 * chosen in the constructor by whether the stage configuration has a tutorial section. The combat
 * sequence waits for the boss to appear, stores it in the shared state and enables AI for
 * prespawned monsters. In normal mode it then loops fire and stone stage pairs until the boss
 * dies, and in tutorial mode it runs scripted steps around a plain wait for death.
 */
using UnityEngine;
using Zenmetor.Localization;

public partial class Dungeon_FirelordCustomCombat : ActionCreator, DungeonSpawnResolver.ICustomCombat
{
	/// <summary>
	/// Shared with every stage action, which reads its abilities and durations; the ability fields
	/// stay unset until the boss appears in normal mode.
	/// </summary>
	public class CustomCombatState
	{
		public CombatStage.Configuration combat;
		public SimpleActorHandler boss = new SimpleActorHandler();
		public ActorAbilityProfile fireBreath;
		public ActorAbilityProfile stomp;
		public ActorAbilityProfile stoneStageBuff;
		public ActorAbilityProfile stoneStageBuff3;
		public DungeonRoom room;
		public float fireStageDuration;
		public float stoneStageDuration;
		public int stoneStageEnragePeriod;
	};

	private CustomCombatState _state = new CustomCombatState();
	private DungeonContext _ctx;
	/// <summary>
	/// Starts at 0 and goes up by one for each stage pair built, which passes it on as its number.
	/// </summary>
	private int _cycleNumber = 0;
	private Dungeon_TutorialCustomCombat.CustomCombatState _tutorialState;


	public Dungeon_FirelordCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
	{
		_ctx = ctx;
		_state.combat = stage.GetCfg();
		_state.room = room;
		// stageDurations needs at least two entries: index 0 is the fire stage length, index 1 the
		// stone stage length.
		_state.fireStageDuration = _state.combat.boss.stageDurations[0];
		_state.stoneStageDuration = _state.combat.boss.stageDurations[1];
		_state.stoneStageEnragePeriod = _state.combat.boss.enragePeriod;
		InitTutorialState();
	}

	// DungeonSpawnResolver.ICustomCombat
	public float GetCombatProgress()
	{
		// Progress is the fraction of boss health lost: partHp 0.25 gives 0.75, and before the
		// boss is found it is 0.
		return null == _state.boss.GetActor()  ? 0f : 1f - _state.boss.actor.GetState().partHp;
	}

	public GameAction GetPrespawnSequence()
	{
		if (_tutorialState != null)
		{
			return GetTutorialPrespawn();
		}
		else
		{
			return new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room, true));
		}
	}

	public GameAction GetCombatSequence()
	{
		ActionSequence sequence = new ActionSequence();
		DungeonSpawnResolver spawns = _ctx.processes.Get<DungeonSpawnResolver>();
		ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();

		string bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
		sequence.Add(new DungeonAction_WaitActorWithId(_ctx, bossId, delegate(Actor actor){
			_state.boss.actor = actor; 
			if (_tutorialState == null)
			{
				// customAbilities needs at least four entries, in this order: fire breath, stomp,
				// stone buff, enraged stone buff.
				_state.fireBreath = resolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[0]);
				_state.stomp = resolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[1]);
				_state.stoneStageBuff = resolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[2]);
				_state.stoneStageBuff3 = resolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[3]);
				_state.fireBreath.attackProfiles[0].profile.hitProfile.offHand = new ActorHitOneHandProfile {empty = 1};
			}
			else
			{
				_state.boss.actor.GetState().immunity.forChangeHp = false;
				_state.boss.actor.GetState().movingToVisibleArea = false;
			}
		}));

		if (_tutorialState != null)
		{
			sequence.Add(GetTutorialCombatSequenceBegin());
		}

		sequence.Add(new ActionCall(() => {
			spawns.EnableAIForRecentPrespawns();
			spawns.ClearRecentPrespawnsList();
		}));

		if (_tutorialState == null)
		{
			// The loop keeps asking this creator for new stage pairs; the boss's death ends the
			// wait even in the middle of a stage.
			sequence.Add(new ActionWaitFirst(
				new ActionLoop(this),
				new DungeonAction_ActorWaitDeath(_ctx, _state.boss)
				));
		}
		else
		{
			sequence.Add(new DungeonAction_ActorWaitDeath(_ctx, _state.boss));
			sequence.Add(new ActionCall( () => {
				Vector3 pos = CombatInputResolver.Screen2Ground3D(new Vector2(Screen.width / 2, Screen.height / 3));
				_state.boss.actor.GetView().LookAt3DPosition(pos);
			}));
		}

		sequence.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(bossId));

		if (_tutorialState != null)
		{
			sequence.Add(GetTutorialCombatSequenceEnd());
		}
		return sequence;
	}

	// ActionCreator
	public GameAction CreateAction()
	{
		// Each call builds one fire stage followed by one stone stage with the same cycle number,
		// then advances the counter.
		ActionSequence action = new ActionSequence();
		action.Add(new DungeonAction_FireDemonFireStage(_ctx, _state, _cycleNumber));
		action.Add(new DungeonAction_FireDemonStoneStage(_ctx, _state, _cycleNumber));
		_cycleNumber++;
		return action;
	}
}

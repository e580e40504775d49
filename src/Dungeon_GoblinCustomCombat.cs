/*
 * Runs the goblin boss combat: prespawned monsters get AI at once, the boss is captured when it
 * appears, and health phases at 75, 50 and 25 percent run in order. The phases race the boss's
 * death, so killing the boss skips any phases that are left. After that every monster must die
 * before progress becomes 1 and the end-of-combat sequence runs.
 */
using UnityEngine;


public partial class Dungeon_GoblinCustomCombat : DungeonSpawnResolver.ICustomCombat
{
	public class CustomCombatState
	{
		public CombatStage.Configuration combat;
		public SimpleActorHandler boss = new SimpleActorHandler();
		public DungeonRoom room;
		public float progress;
	};

	private CustomCombatState _state = new CustomCombatState();
	private DungeonContext _ctx;

	public Dungeon_GoblinCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
	{
		_ctx = ctx;
		_state.combat = stage.GetCfg();
		_state.room = room;
	}

	public float GetCombatProgress()
	{
		return _state.progress;
	}

	public GameAction GetPrespawnSequence()
	{
		return new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(
			_state.combat, _state.room, true));
	}

	public GameAction GetCombatSequence()
	{
		ActionSequence sequence = new ActionSequence();
		DungeonSpawnResolver spawns = _ctx.processes.Get<DungeonSpawnResolver>();

		sequence.Add(new ActionCall(() => {
			spawns.EnableAIForRecentPrespawns();
			spawns.ClearRecentPrespawnsList();
		}));
		string bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
		sequence.Add(new DungeonAction_WaitActorWithId(_ctx, bossId, delegate(Actor actor){
			_state.boss.actor = actor; 
		}));

		sequence.Add(new ActionWaitFirst(
			new ActionSequence(
				new Dungeon_GoblinCustomCombat.DungeonAction_HpPartSequence(_ctx, _state, 75),
				new Dungeon_GoblinCustomCombat.DungeonAction_HpPartSequence(_ctx, _state, 50),
				new Dungeon_GoblinCustomCombat.DungeonAction_HpPartSequence(_ctx, _state, 25)),
			new DungeonAction_ActorWaitDeath(_ctx, _state.boss)));
		// Reached after the boss dies or the last phase ends, so monsters from earlier waves still
		// have to be cleared.
		sequence.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
		sequence.Add(new ActionCall(() => {
			_state.progress = 1;
		}));
		sequence.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(bossId));
		return sequence;
	}
}

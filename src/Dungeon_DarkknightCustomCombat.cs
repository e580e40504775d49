/*
 * Builds the dark knight boss combat for the spawn resolver. The prespawn sequence comes from the
 * resolver's general routine. The combat sequence enables AI for recent prespawns, waits for the
 * boss actor by id and stores it, waits until all monsters die, then runs the resolver's
 * end-of-combat actions.
 */
using UnityEngine;

public class Dungeon_DarkknightCustomCombat : DungeonSpawnResolver.ICustomCombat
{
	public class CustomCombatState
	{
		public CombatStage.Configuration combat;
		public DungeonRoom room;

		public SimpleActorHandler boss = new SimpleActorHandler ();
	}

	private DungeonContext _ctx;
	private CustomCombatState _state = new CustomCombatState();

	public Dungeon_DarkknightCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
	{
		_ctx = ctx;

		_state.combat = stage.GetCfg ();
		_state.room = room;
	}

	public GameAction GetPrespawnSequence()
	{
		return new ActionSequence ( _ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence ( _state.combat, _state.room, true ) );
	}

    public float GetCombatProgress()
    {
		// Progress is 0 until the boss actor is known, then the share of boss health lost; for
		// example, a partHp of 0.25 gives 0.75.
		return (null == _state.boss.GetActor() ? 0 : 1.0f - _state.boss.actor.GetState().partHp);
    }

	public GameAction GetCombatSequence()
	{
		var cmd = new ActionSequence ();
		var spawns = _ctx.processes.Get<DungeonSpawnResolver> ();

		// ENABLE AI
		cmd.Add ( new ActionCall ( delegate {
			spawns.EnableAIForRecentPrespawns();
			spawns.ClearRecentPrespawnsList();
		}));

		string bossGameId = DungeonSpawnResolver.GetMonsterId ( _state.combat.boss.bossId );

		// WAIT BOSS
		cmd.Add( new DungeonAction_WaitActorWithId( _ctx, bossGameId, delegate(Actor actor) {
            _state.boss.actor = actor;
        }));

		// WAIT ALL MONSTERS
		cmd.Add( new DungeonAction_WaitAllMonstersKilled ( _ctx ));

		cmd.Add ( _ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat ( bossGameId ));

		return cmd;

	}


	
}

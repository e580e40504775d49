/*
 * Adds one health phase of the gnoll fight: it waits for the boss's health fraction at partHp
 * percent, sets progress to the share lost (75 gives 0.25), applies the first custom ability and
 * spawns the wave named after the percent, such as boss_hp_75_percent.
 */
using UnityEngine;

public partial class Dungeon_GnollCustomCombat : DungeonSpawnResolver.ICustomCombat
{
	private class DungeonAction_HpPartSequence : ActionSequence
	{
		private DungeonContext _ctx;
		private CustomCombatState _state;
		private int _partHp;
		
		public DungeonAction_HpPartSequence(DungeonContext ctx, CustomCombatState state, int partHp)
		{
			_state = state;
			_ctx = ctx;
			_partHp = partHp;
		}

		public override void Start()
		{
			Add(new DungeonAction_ActorWaitPartHp(_ctx, _state.boss, (float)_partHp / 100));
			Add(new ActionCall(() => {
				_state.progress = 1 - ((float)_partHp / 100);
			}));
			Add(new DungeonAction_ActorApplyCustomAbility(_ctx, _state.boss, _state.combat.boss.customAbilities[0]));
			Add(new DungeonAction_BossSpawnCustomWave(_ctx, _state.boss, _state.combat, _state.room, "boss_hp_" + 
			                                          _partHp.ToString() + "_percent"));
			base.Start();
		}
	}

}

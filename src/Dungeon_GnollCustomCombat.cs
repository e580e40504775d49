/*
 * Runs the gnoll boss combat: prespawned minions are split from the boss, handed to AI and
 * gathered in the shared state, while the boss stays under resolver control and loses its hp
 * immunity. Once all minions die or the boss is hurt, the boss joins the fight. Two health
 * thresholds, 75 and 50 percent, each trigger a custom ability and a wave, then the combat waits
 * for every monster to die and sets progress to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Dungeon_GnollCustomCombat : DungeonSpawnResolver.ICustomCombat
{
	public class CustomCombatState
	{
		public CombatStage.Configuration combat;
		public SimpleActorHandler boss = new SimpleActorHandler();
		public DungeonRoom room;
		public List<Actor> prespawnMonsters = new List<Actor>();
		public float progress;
	};

	private CustomCombatState _state = new CustomCombatState();
	private DungeonContext _ctx;

	public Dungeon_GnollCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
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
		ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();

		string bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);

		sequence.Add(new ActionCall(() => {
			spawns.recentPrespawns.ForEach(delegate(Actor actor) {
				// Minions are told apart from the boss only by reference id, and the boss is not
				// prepared for combat at this point.
				if (actor.GetState().reference.id != bossId)
				{
					actor.GetState().underResolverControl = false;
					resolver.PrepareToCombat(actor);
					_state.prespawnMonsters.Add(actor);
				}
				else
				{
					_state.boss.actor = actor;
					actor.GetState().movingToVisibleArea = false;
					actor.GetState().immunity.forChangeHp = false;
				}
			});
			spawns.ClearRecentPrespawnsList();
		}));
		
		// Either all the prespawned minions being killed or the boss being injured ends this wait,
		// whichever comes first.
		ActionWaitFirst waitMinionsDeadOrBossHurt = new ActionWaitFirst();
		waitMinionsDeadOrBossHurt.Add(new DungeonAction_WaitAllMonstersKilled(_ctx, _state.prespawnMonsters));
		waitMinionsDeadOrBossHurt.Add(new DungeonAction_ActorWaitInjuring(_ctx, _state.boss, true));
		sequence.Add(waitMinionsDeadOrBossHurt);
		
		sequence.Add(new ActionCall(() => {
			// The boss may have died during the wait, so it is activated only if it is still
			// alive.
			if (_state.boss.actor.isAlive)
			{
				_state.boss.actor.GetState().underResolverControl = false;
				_state.boss.actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_SHOW);
				resolver.PrepareToCombat(_state.boss.actor);
			}
		}));

		sequence.Add(new DungeonAction_HpPartSequence(_ctx, _state, 75));
		sequence.Add(new DungeonAction_HpPartSequence(_ctx, _state, 50));
		sequence.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
		sequence.Add(new ActionCall(() => {
			_state.progress = 1;
		}));
		sequence.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(bossId));
		return sequence;
	}
}

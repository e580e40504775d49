/*
 * Runs one fire stage of the ice demon fight as a timed sequence: if the boss is alive it resets
 * and grants fire breath, puts life steal on cooldown and grants it, then waits out the stage
 * duration and the cast wait, and Release removes both abilities again.
 */
using UnityEngine;

public class DungeonAction_IcedemonFireStage : ActionSequence
{
	DungeonContext _ctx;
	Dungeon_IcedemonCustomCombat.CustomCombatState _state;
	Actor _boss; 
	
	public DungeonAction_IcedemonFireStage(DungeonContext ctx, 
	                                       Dungeon_IcedemonCustomCombat.CustomCombatState state, int	number) : base()
	{
		_state = state;
		_ctx = ctx;
	}
	
	
	public override void Start()
	{
		_boss = _state.boss.GetActor();
		
		if (!_boss.isAlive)
		{
			Terminate();
			return;
		}
		
		ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
		_state.fireBreath.ResetCoolDown();
		resolver.abilityResolver.AddAbility(_state.fireBreath, _boss);
		_state.lifeSteal.ApplyCoolDown(resolver, _boss);
		resolver.abilityResolver.AddAbility(_state.lifeSteal, _boss);
		
		Add(new ActionDelaySec(_state.fireStageDuration));
		// Queued after the delay, so the stage ends only when both have finished, one after the
		// other.
		Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _boss));
		base.Start();
	}

	// ActionBase
	protected override void Release()
	{
		// Abilities are taken back only from a stage that started, a living boss and a running
		// resolver.
		if (actionState == ActionState.Started)
		{
			ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
			if (null != _boss && _boss.isAlive && resolver.actionState == ActionState.Started)
			{
				resolver.abilityResolver.RemoveAbility(_state.fireBreath, _boss);
				resolver.abilityResolver.RemoveAbility(_state.lifeSteal, _boss);
			}
		}
		base.Release();
	}
}

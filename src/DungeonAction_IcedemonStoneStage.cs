/*
 * Runs one stone stage of the ice demon fight: when the boss is alive it resets and grants stomp,
 * applies a stone-stage buff and tints the boss grey, then waits out the stage duration and the
 * cast wait. Release strips the buff's modification satellites, sets the highlight back to black
 * and removes stomp.
 */
using UnityEngine;

public class DungeonAction_IcedemonStoneStage : ActionSequence
{
	DungeonContext _ctx;
	Dungeon_IcedemonCustomCombat.CustomCombatState _state;
	ActorAbilityProfile _stoneStageBuff;
	int _number;
	
	Actor _boss; 
	
	public DungeonAction_IcedemonStoneStage(DungeonContext ctx, 
	                                       Dungeon_IcedemonCustomCombat.CustomCombatState state, int	number) : base()
	{
		_state = state;
		_ctx = ctx;
		_number = number;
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
		_state.stomp.ResetCoolDown();
		resolver.abilityResolver.AddAbility(_state.stomp, _boss);
		// Every stoneStageEnragePeriod-th stage gets the stronger buff: with a period of 3,
		// numbers 2, 5 and 8 (the third, sixth and ninth stages) use stoneStageBuff3, and all
		// others use stoneStageBuff.
		_stoneStageBuff = (_number + 1) % _state.stoneStageEnragePeriod == 0 ? _state.stoneStageBuff3 : _state.stoneStageBuff; 
		resolver.abilityResolver.ApplyAbility(_stoneStageBuff, _boss);
		_boss.GetView().SetConstantHighlight(new Color(0.3f, 0.3f, 0.3f, 1.0f), (int)Highlight.BOSS_WAVE);

		Add(new ActionDelaySec(_state.stoneStageDuration));
		Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _boss));

		base.Start();
	}

	// ActionBase
	protected override void Release()
	{
		if (actionState == ActionState.Started && null != _boss && _boss.isAlive)
		{
			ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
			if (resolver.actionState == ActionState.Started)
			{
				// The buff is only set once Start gets past the alive check.
				if (null != _stoneStageBuff)
				{
					resolver.abilityResolver.RemoveAllTimeSatelites<ModificationSatelite>(_boss, _stoneStageBuff);
				}
				_boss.GetView().SetConstantHighlight(Color.black, (int)Highlight.BOSS_WAVE);
				resolver.abilityResolver.RemoveAbility(_state.stomp, _boss);
			}
		}
		base.Release();
	}
}

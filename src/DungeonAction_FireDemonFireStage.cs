/*
 * Runs one fire stage of the fire demon fight. It gives the boss its fireBreath ability, waits
 * fireStageDuration seconds, then waits for the boss to finish casting, and removes fireBreath on
 * release.
 */
using UnityEngine;

public class DungeonAction_FireDemonFireStage : ActionSequence
{
	private DungeonContext _ctx;
	private Dungeon_FirelordCustomCombat.CustomCombatState _state;
	private Actor _boss;

	public DungeonAction_FireDemonFireStage(DungeonContext ctx, Dungeon_FirelordCustomCombat.CustomCombatState state, int number)
	{
		_state = state;
		_ctx = ctx;
	}

	public override void Start()
	{
		_boss = _state.boss.GetActor();
		// A dead boss ends the stage through Terminate before any child action is added.
		if (!_boss.isAlive)
		{
			Terminate();
			return;
		}

		var ar = _ctx.processes.Get<ActorsResolver>();

		_state.fireBreath.ApplyCoolDown(ar, _boss);
		ar.abilityResolver.AddAbility(_state.fireBreath, _boss, false);

		Add( new ActionDelaySec(_state.fireStageDuration));
		Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _boss));

		base.Start();
	}

	protected override void Release()
	{
		if (actionState == ActionState.Started)
		{
			var ar = _ctx.processes.Get<ActorsResolver>();
			// Removal is skipped when the boss is missing or dead, or when the actors resolver is
			// no longer started.
			if (_boss != null && _boss.isAlive && ar.actionState == ActionState.Started)
			{
				ar.abilityResolver.RemoveAbility(_state.fireBreath, _boss, false, false);
			}
		}

		base.Release();
	}

}

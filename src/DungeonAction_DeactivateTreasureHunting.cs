/*
 * Ends treasure hunting in a transition: it removes loot that was not picked up, locks transition
 * input and finishes at once.
 */
using UnityEngine;

public class DungeonAction_DeactivateTreasureHunting : GameAction
{
	DungeonContext ctx;

	public DungeonAction_DeactivateTreasureHunting (DungeonContext ctx, TransitionStage transition, DungeonCorridor corridor)
	{
		this.ctx = ctx;
	}
	
	public override void Start ()
	{
		base.Start ();

		ctx.processes.Get<DungeonLootResolver>().RemoveAllLostLoot();

		ctx.processes.Get<TransitionInputResolver>().LockInput();

		Finish ();
	}
}

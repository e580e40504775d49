/*
 * Plays the loot tap sound, asks the loot resolver to try to take loot from the tapped token, then
 * finishes within Start.
 */
using UnityEngine;

public class DungeonAction_HandleTreasureTokenTap : GameAction {

	private DungeonContext ctx;

	private Token token;

	public DungeonAction_HandleTreasureTokenTap(DungeonContext ctx, Token token)
	{
		this.ctx = ctx;
		this.token = token;
	}

	override public void Start()
	{
		base.Start();

		SoundManager.PlaySound("LootTap");

		ctx.processes.Get<DungeonLootResolver>().TryGetLootByToken(token);

		Finish();
	}
}

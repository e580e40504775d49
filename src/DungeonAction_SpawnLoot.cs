/*
 * Waits the given delay, then plays the falling sound and creates the loot object at a spot spread
 * around the current room's loot location by index. It then waits one more step and registers a
 * token for the object.
 */
using UnityEngine;

public class DungeonAction_SpawnLoot : ActionSequence
{
	public DungeonAction_SpawnLoot(DungeonContext ctx, DungeonLoot loot, float delay, int idx)
	{
		// The delay arrives in seconds and is scaled by 1000 here.
		Add(new ActionDelay(1000*delay));
		Add(new LootView(ctx, loot, idx));
	}

	public override void Start()
	{
		base.Start();
	}

	private class LootView : ActionSequence
	{
		DungeonContext _ctx;
		DungeonLoot _loot;
		int _idx;

		public LootView(DungeonContext ctx, DungeonLoot loot, int idx)
		{
			_ctx = ctx;
			_loot = loot;
			_idx = idx;
		}

		public override void Start()
		{			
			SoundManager.PlaySound("LootFalling");

			// SPAWN LOOT GAMEOBJECT
			var lootResolver = _ctx.processes.Get<DungeonLootResolver>();
			var go = lootResolver.InstantiateLoot(_loot);

			_loot.blinker = go.GetComponent<SimpleBlinker>();

			var flowResolver = _ctx.processes.Get<DungeonFlowResolver>();
			var loot = flowResolver.GetLootForSpecifiedRoom(flowResolver.GetCurrentRoom());
			var finishPos = loot.GetCfg().location.position;

			// Each index turns the offset a further 65 degrees about the up axis, starting from
			// left, and lengthens it by 0.5. Index 0 sits 1.5 units left; index 2 sits at 130
			// degrees and 2.5 units out.
			var offsetDir = Quaternion.AngleAxis(65 * _idx, Vector3.up) * Vector3.left;
			
			offsetDir = offsetDir.normalized * (1.0f + 0.5f * (_idx + 1) );
			
			var endPos = finishPos + offsetDir;
			
			go.transform.position = endPos;
			
			Add(new ActionDelay(1000));
			Add(new DungeonAction_SpawnLootToken(_ctx, go, _loot));

			base.Start();
		}
	}
}

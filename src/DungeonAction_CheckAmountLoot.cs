/*
 * Finishes once the loot resolver's filter_allLoot is empty. It checks once in Start, then polls
 * every frame through UnityApplication's OnUpdate until the filter empties.
 */
using UnityEngine;

public class DungeonAction_CheckAmountLoot : GameAction
{	
	DungeonContext _ctx;
	DungeonLootResolver _lootResolver;
	
	public DungeonAction_CheckAmountLoot(DungeonContext ctx)
	{
		_ctx = ctx;			
		_lootResolver = _ctx.processes.Get<DungeonLootResolver>();
	}
	
	public void Handle_Update()
	{
		if (_lootResolver.filter_allLoot.Get().Count == 0)
		{
			Finish();
			return;
	    }
	}
	
	public override void Start()
	{
		base.Start();

		// When the loot is already empty, it finishes here before subscribing, so no update
		// handler is left attached.
		if (_lootResolver.filter_allLoot.Get().Count == 0)
		{
			this.Finish();
			return;
	    }

 		UnityApplication.Instance().OnUpdate += Handle_Update;
	}
	
	protected override void Release()
	{
		UnityApplication.Instance().OnUpdate -= Handle_Update;
		base.Release();
	}
}

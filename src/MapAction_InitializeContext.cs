/*
 * Loads the map configuration into the context through MapBuilder, then finishes synchronously.
 */
using Zenmetor.DataManagement;
using UnityEngine;

public class MapAction_InitializeContext : GameAction
{
	private MapContext ctx;
	
	public MapAction_InitializeContext(MapContext ctx)
	{
		this.ctx = ctx;
	}

	public override void Start()
	{
		base.Start();
		
		// build map
		MapBuilder.LoadMapConfiguration(ctx);

		Finish();
	}
}

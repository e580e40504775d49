/*
 * Removes every map token from the scene, drops the fog-of-war reference and finishes at once.
 */
using UnityEngine;

public class MapAction_DeactivateView : GameAction
{
	private MapContext ctx;
	
	public MapAction_DeactivateView(MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public override void Start()
	{
		base.Start();
		
		foreach(var token in ctx.filter_allTokens)
		{
			token.RemoveFromScene();
		}
		
		ctx.fogOfWar = null;

		Finish();
	}	
}

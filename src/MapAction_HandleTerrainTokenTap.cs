/*
 * Replaces the hero's current order with a move to the tapped terrain point and finishes
 * immediately.
 */
using UnityEngine;

public class MapAction_HandleTerrainTokenTap : GameAction
{
	private MapContext ctx;
	private Vector3 terrainPt;
	
	public MapAction_HandleTerrainTokenTap(MapContext ctx, Vector3 terrainPt)
	{
		this.ctx = ctx;
		this.terrainPt = terrainPt;
	}
	
	public override void Start()
	{
		base.Start();
		
		MapOrdersResolver ordersResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
		ordersResolver.ChangeCurrentHeroOrderBy(new MapAction_MoveHeroToPoint(ctx, terrainPt));
		
		Finish();
	}
}

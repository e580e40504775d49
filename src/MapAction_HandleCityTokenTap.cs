/*
 * Turns a city-token tap into a child sequence. The hero first walks to the token when it has a
 * nonzero interaction distance. Map input is then locked, the city owning the token is entered and
 * input is unlocked. This action finishes only when that last step runs.
 */
using UnityEngine;
using Zenmetor.Localization;

public class MapAction_HandleCityTokenTap : GameAction
{
	private MapContext ctx;
	private Token cityToken;
	
	public MapAction_HandleCityTokenTap(MapContext mapContext, Token cityToken)
	{
		ctx = mapContext;
		this.cityToken = cityToken;
	}
	
	public override void Start()
	{
		base.Start();
		
		MapOrdersResolver ordersResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
		float distance = ordersResolver.GetInteractionDistance(cityToken);
		
		// the distance must be != 0 for scene objects
		bool isInteracableSceneToken = distance.CompareTo(0) != 0;
		
		ActionSequence seq = new ActionSequence();
		if (isInteracableSceneToken)
			seq.Add(new MapAction_MoveHeroToToken(ctx, cityToken));
		
		seq.Add(new MapAction_LockMapInput(ctx));
		seq.Add(new MapAction_EnterCity(ctx, ctx.entities.GetOutterEntity<MapCity>(cityToken)));
		seq.Add(new MapAction_UnlockMapInput(ctx));
		seq.Add(new ActionCall(() => Finish()));

		AddChild(seq);
		seq.Start();
	}
}

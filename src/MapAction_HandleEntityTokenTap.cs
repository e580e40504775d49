/// <summary>
/// Finds the entity owning the tapped token and replaces the hero's current order with the matching
/// handler. Mines also pass whether they can be grabbed. Treasures and cities get their own
/// handlers. Encounters and daily portals share the encounter handler. Taps on the hero or on other
/// entity types change nothing, and the action always finishes at once.
/// </summary>
public class MapAction_HandleEntityTokenTap : GameAction
{
	private MapContext ctx;
	private Token token;
	
	public MapAction_HandleEntityTokenTap(MapContext ctx, Token token)
	{
		this.ctx = ctx;
		this.token = token;
	}
	
	public override void Start()
	{
		base.Start();
		
		Entity entity = ctx.entities.GetOutterEntity<Entity>(token);
		MapOrdersResolver ordersResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
		
		if (entity is MapHero)
		{
			// do nothing
		}
		else if (entity is MapMine)
		{
            ordersResolver.ChangeCurrentHeroOrderBy(new MapAction_HandleMineTokenTap(ctx, token), ((MapMine)entity).CanBeGrabbed(ctx));
		}
		else if (entity is MapTreasure)
		{
			ordersResolver.ChangeCurrentHeroOrderBy(new MapAction_HandleTreasureTokenTap(ctx, token));
		}
		else if (entity is MapCity)
		{
			ordersResolver.ChangeCurrentHeroOrderBy(new MapAction_HandleCityTokenTap(ctx, token));
		}
        else if (entity is MapEncounter || entity is MapDailyPortal)
		{
 			ordersResolver.ChangeCurrentHeroOrderBy(new MapAction_HandleEncounterTokenTap(ctx, token));
		}

		Finish();
	}
}

/// <summary>
/// Turns an encounter-token tap into a child sequence. The hero walks to the token only when its
/// interaction distance is nonzero. Input is then locked, the owning MapEncounter is met and input
/// is unlocked. Finish is queued as the last step, so this action ends only after the whole
/// sequence completes.
/// </summary>
public class MapAction_HandleEncounterTokenTap : GameAction
{
	private MapContext ctx;
	private Token encounterToken;
	
	public MapAction_HandleEncounterTokenTap(MapContext mapContext, Token encounterToken)
	{
		ctx = mapContext;
		this.encounterToken = encounterToken;
	}
	
	public override void Start()
	{
		base.Start();
		
		MapOrdersResolver ordersResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
		float distance = ordersResolver.GetInteractionDistance(encounterToken);
		
		// the distance must be != 0 for scene objects
		bool isInteracableSceneToken = distance.CompareTo(0) != 0;
		
		ActionSequence seq = new ActionSequence();
		if (isInteracableSceneToken)
			seq.Add(new MapAction_MoveHeroToToken(ctx, encounterToken));
		
		seq.Add(new MapAction_LockMapInput(ctx));
		seq.Add(new MapAction_MeetEncounter(ctx, ctx.entities.GetOutterEntity<MapEncounter>(encounterToken)));
		seq.Add(new MapAction_UnlockMapInput(ctx));
		seq.Add(new ActionCall(() => Finish()));

		AddChild(seq);
		seq.Start();
	}
}

/// <summary>
/// Unlocks map input and finishes immediately; unlike the lock action, it skips the unlock when no
/// MapInputResolver is registered.
/// </summary>
public class MapAction_UnlockMapInput : GameAction
{
	private MapContext ctx;
	
	public MapAction_UnlockMapInput(MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public override void Start()
	{
		base.Start();
		
		MapInputResolver input = ctx.viewProcesses.Get<MapInputResolver>();
		
		if (input != null)
			input.UnlockInput();
		
		Finish();
	}	
}

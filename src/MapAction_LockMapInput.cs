/// <summary>
/// Locks map input through the view's MapInputResolver and finishes immediately; it expects that
/// resolver to exist.
/// </summary>
public class MapAction_LockMapInput : GameAction
{
	private MapContext ctx;
	
	public MapAction_LockMapInput(MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public override void Start()
	{
		base.Start();
		
		ctx.viewProcesses.Get<MapInputResolver>().LockInput();
		Finish();
	}	
}

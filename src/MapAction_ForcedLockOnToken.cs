using UnityEngine;

/// <summary>
/// Locks the map camera on the token so that scrolling cannot move it away, and finishes at once.
/// </summary>
public class MapAction_ForcedLockOnToken : GameAction
{
	private MapContext _ctx;
	private Token _token;

	public MapAction_ForcedLockOnToken( MapContext ctx, Token token )
	{
		_ctx = ctx;
		_token = token;
	}

	public override void Start()
	{
		base.Start();
		_ctx.viewProcesses.Get<MapCameraController>().LockCameraOnTokenForced( _token );
		Finish();
	}
}

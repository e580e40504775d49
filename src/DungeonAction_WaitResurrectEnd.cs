using UnityEngine;

/// <summary>
/// Finishes once no resurrection is under way, at once when none is.
/// </summary>
public class DungeonAction_WaitResurrectEnd : GameAction
{
	private DungeonContext _ctx;

	public DungeonAction_WaitResurrectEnd( DungeonContext ctx )
	{
		_ctx = ctx;
	}

	private void Handle_Update()
	{
		if ( !_ctx.processes.Get<DungeonEventsResolver>().isRessurect )
		{
			Finish();
		}
	}

	public override void Start()
	{
		base.Start();

		if ( !_ctx.processes.Get<DungeonEventsResolver>().isRessurect )
		{
			Finish();
			return;
		}

		_ctx.processes.Get<ActorsResolver>().events.OnUpdate += Handle_Update;
	}

	protected override void Release()
	{
		_ctx.processes.Get<ActorsResolver>().events.OnUpdate -= Handle_Update;
		base.Release();
	}
}

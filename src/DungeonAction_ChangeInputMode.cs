using UnityEngine;

/// <summary>
/// Switches the combat input to the given mode and finishes at once.
/// </summary>
public class DungeonAction_ChangeInputMode : GameAction
{
	private DungeonContext _ctx;
	private CombatInputResolver.InputMode _mode;

	public DungeonAction_ChangeInputMode( DungeonContext ctx, CombatInputResolver.InputMode mode )
	{
		_ctx = ctx;
		_mode = mode;
	}

	public override void Start()
	{
		base.Start();
		_ctx.processes.Get<CombatInputResolver>().inputMode = _mode;
		Finish();
	}
}

/// <summary>
/// Instant action that asks the dungeon's DungeonStatisticsResolver to collect combat statistics
/// for the checkpoint given at construction, then finishes inside the same Start call.
/// </summary>
public class DungeonAction_CollectCombatStatistics : GameAction
{
	private DungeonContext ctx;
	private DungeonStatisticsResolver.CheckPoint _checkPoint;

	public DungeonAction_CollectCombatStatistics(DungeonContext ctx, DungeonStatisticsResolver.CheckPoint checkPoint)
	{
		this.ctx = ctx;
		this._checkPoint = checkPoint;
	}
	
	public override void Start()
	{
		base.Start();
		ctx.processes.Get<DungeonStatisticsResolver>().CollectCombatStatistics(_checkPoint);
		Finish();
	}
}

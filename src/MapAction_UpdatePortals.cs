/*
 * Shows each daily portal whose active mission exists and is not yet completed, and closes every
 * other portal. Runs synchronously and finishes at once, without waiting on any portal animation.
 */
using Zenmetor.Localization;

public class MapAction_UpdatePortals : GameAction
{
    private MapContext ctx;
	
    public MapAction_UpdatePortals(MapContext ctx)
    {
        this.ctx = ctx;
    }

    public override void Start()
    {
        base.Start();
		
		var lastCityMission = ctx.missionManager.FindLastCompletedCityMission();
		var dailyPortals = ctx.entities.GetAllOfType<MapDailyPortal>();
		foreach (MapDailyPortal d in dailyPortals)
		{
			UpdatePortal(d, lastCityMission);
		}

        Finish();
    }
	
	void UpdatePortal(MapDailyPortal portal, Mission lastCityMission)
	{
		Mission mission = ctx.missionManager.GetActiveMissionForMapEntity(portal);
		
		if (mission == null || mission.isCompleted)
		{
			portal.Close();
			return;
		}
		
		portal.ShowUp(ctx);
	}
}

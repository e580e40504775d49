/// <summary>
/// Looks up the active mission for the encounter. When one exists and CanOpenDialog allows, it
/// opens the mission dialog; otherwise it logs a server-time failure and shows the server-time
/// dialog. An encounter without an active mission shows nothing. The action finishes at once,
/// without waiting for any dialog.
/// </summary>
public class MapAction_MeetEncounter : GameAction
{
    private MapContext _ctx;
    private MapEncounter _encounter;
	
    public MapAction_MeetEncounter(MapContext ctx, MapEncounter encounter)
    {
        _ctx = ctx;
        _encounter = encounter;
    }
	
    bool CanOpenDialog(string timerId)
    {
		return true;
    }

    public override void Start()
    {
        base.Start();
			
			var mission = _ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity( _encounter );
			if ( null != mission )
			{
				if (CanOpenDialog(mission.timerId))
				{
                    var dialogAction = new MapAction_OpenMissionDialog(_ctx, mission);
					dialogAction.Start();	
				}
				else
				{
					GameAnalytics.Log_MISSION_START_SERVER_TIME_FAILED();
					StandardDialog.ShowServerTimeNotAvailableDialog( _ctx.app );
				}
			}
			
        Finish();
    }	
}

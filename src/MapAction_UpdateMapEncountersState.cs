/*
 * Refreshes encounter visuals on the map. If the stored "heroRequestMissions" feature version is
 * deprecated, it first resets completion and timers for each configured mission and updates active
 * missions. It then toggles the stars counter off and on, stores the current version and flags a
 * full save. After that, each encounter other than a daily portal that has an active mission gets
 * a timer or stars, and the fog at it is cleared.
 */
using System.Collections.Generic;

public class MapAction_UpdateMapEncountersState : GameAction
{
    private MapContext ctx;

    public MapAction_UpdateMapEncountersState(MapContext ctx)
    {
        this.ctx = ctx;
    }

	

    public override void Start()
    {
        base.Start();
		
		if (ctx.app.coreCtx.features.IsVersionDeprecated("heroRequestMissions", ctx.app.conf.features.versions))
		{
			foreach(var missionName in ctx.app.conf.features.heroRequestMissionsToReset)
			{
				var mission = ctx.missionManager.GetMissionById(missionName);
				
				// Configured names with no matching mission are skipped.
				if (mission == null)
					continue;
			
				mission.ResetCompletion();
				ctx.app.globalTimers.UnregisterTimer(mission.timerId);
			}
			
			ctx.missionManager.UpdateActiveMissions();
			ctx.app.uiCtx.ShowOnMapStarsCounter(false);
			ctx.app.uiCtx.ShowOnMapStarsCounter(true);
			ctx.app.coreCtx.features.SetFeatureVersionByName("heroRequestMissions", ctx.app.conf.features.versions);
			ctx.app.saveFlags.Set(SaveManager.SaveType.All);
		}
		
        var encounters = new List<MapEncounter>(ctx.entities.GetAllOfType<MapEncounter>());

        foreach (var e in encounters)
        {
            if (e is MapDailyPortal)
                continue;
            
            UpdateEncounter(e);
        }

        Finish();
    }

    void UpdateEncounter(MapEncounter e)
    {
        var mission = ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(e);
        if (mission != null)
        {
            var timerOk = false;
            var ts = ctx.app.globalTimers.CheckTimer(mission.timerId, out timerOk);

            // A timer is shown only when the check fails for a timer that exists. A passing check
            // or a missing timer (NotPresent) shows the mission's stars instead.
            if (!timerOk && ts != TimerState.NotPresent)
            {
                ctx.AddTimerVisual(e);
            }
            else
            {
                ctx.AddStarsVisual(e, mission.stars, mission.relativeDifficulty, mission.difficultyRating);
            }

            if (ctx.fogOfWar != null && e.childToken != null)
            {
                ctx.fogOfWar.PostMaskCircleBounded(e.childToken.position, 0);
            }
        }
    }
}

/*
 * Handles the hero reaching a city. In the tutorial map stage it only completes that stage,
 * advances the tutorial and saves, leaving the city unvisited. Otherwise it opens the city's
 * mission dialog if an uncompleted mission exists, or queues a five-second tip saying the city has
 * none. Both of those paths mark the city visited and flag the map for saving. Every path finishes
 * immediately, without waiting for a dialog or tip.
 */
using UnityEngine;
using Zenmetor.Localization;

public class MapAction_EnterCity : GameAction
{
	private MapContext ctx;
	private MapCity city;
	
	public MapAction_EnterCity(MapContext ctx, MapCity city)
	{
		this.ctx = ctx;
		this.city = city;
	}
	
	public override void Start()
	{
		base.Start();
		
		if (ctx.app.coreCtx.isTutorial &&
			ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_3_MAP)
		{
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._5_1_MAP_MOVE);
			ctx.app.coreCtx.tutorial.CompleteStage();
			ctx.app.NextTutorialStage();
			ctx.app.SaveAll();
			Finish();
			return;
		}
		
		// search for mission related to the city token
		Mission mission = ctx.missionManager.GetCityMission(city);
		if (mission != null && !mission.isCompleted)
		{
			MapAction_OpenMissionDialog dialogAction = new MapAction_OpenMissionDialog(ctx, mission);
			dialogAction.Start();
			
			city.visited = true; // perfom city visiting
			ctx.app.saveFlags.Set(SaveManager.SaveType.Map);
			
			Finish();
			return;
		}
		
		var profile = new ShowTipAction.Profile(ctx.app.uiCamera, ShowTipAction.Profile.Behaviour.DESTROY_BY_TIMER);
		profile.title = city.GetCfg().cityCaption;
		profile.description = Strings.GetString("IDS_NO_MISSIONS_IN_THE_CITY");
		profile.showTime = 5;
		
		ctx.app.tipWindowQueue.AddProfileToQueue(profile, null);
		
		city.visited = true;
		ctx.app.saveFlags.Set(SaveManager.SaveType.Map);
		
		Finish();
	}
}

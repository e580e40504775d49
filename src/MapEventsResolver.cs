/*
 * Reacts when the hero enters an area trigger. It finds the map entity that owns the trigger and
 * handles it according to that entity's type. Encounters, blockers and quest triggers replace the
 * hero's current order with an action, so the response runs as part of the hero's order flow.
 * Start subscribes to the spectator's event, and Release unsubscribes only if the process was
 * started.
 */
using UnityEngine;
using System;
using System.Linq;

public class MapEventsResolver : GameProcess
{
	public MapContext ctx;
	
	public MapEventsResolver (MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public override void Start()
	{
		base.Start();
		ctx.viewProcesses.Get<MapTriggersSpectator>().OnHeroEnterAreaTrigger += Handle_AreaTrigger ;
	}
	
	void Handle_AreaTrigger (Trigger trigger)
	{
		Entity outterEntity = ctx.entities.GetOutterEntity<Entity>(trigger);

		// These are separate checks rather than else-if, so an entity that matches several types
		// runs each of the matching handlers.
		if (outterEntity is MapEncounter)
		{
			Handle_Encounter(outterEntity as MapEncounter);
		}
		if (outterEntity is MapBlocker)
		{
			Handle_Blocker(outterEntity as MapBlocker);
		}
		if (outterEntity is MapQuestTrigger)
		{
			Handle_QuestTrigger(outterEntity as MapQuestTrigger);
		}
		if ((outterEntity is MapRegion) && trigger.tags.Contains("EnterRegion"))
		{
			Handle_ChangeRegion(outterEntity as MapRegion);
		}		
	}

	void Handle_ChangeRegion (MapRegion region)
	{
		MapInteractiveObject map_node = ctx.GetInteractiveObject( region);
		map_node.DisappearFromMap();
		// The region's node leaves the map, and a full save is flagged.
		ctx.app.saveFlags.Set(SaveManager.SaveType.All);
	}
		
	public void Handle_Encounter (MapEncounter encounter)
	{
		// Map input stays locked for the whole encounter and is unlocked only after
		// MapAction_MeetEncounter ends.
		GameAction callAction = new ActionSequence(
			new MapAction_LockMapInput( ctx),
			new MapAction_MeetEncounter( ctx, encounter),
			new MapAction_UnlockMapInput( ctx)
		);
		ctx.viewProcesses.Get<MapOrdersResolver>().ChangeCurrentHeroOrderBy( callAction);
	}
	
	public void Handle_Blocker (MapBlocker blocker)
	{
		// An open blocker does nothing; a blocked one shows its configured message for 5 seconds.
		if (blocker.isBlocked)
		{
			ShowTipAction.Profile showTipProfile = new ShowTipAction.Profile( ctx.app.uiCamera, ShowTipAction.Profile.Behaviour.DESTROY_BY_TIMER);
			showTipProfile.title = Zenmetor.Localization.Strings.GetString( "IDS_GUARDIAN_MESSAGE_TITLE");
			showTipProfile.description = (string)blocker.GetCfg().message;
			showTipProfile.showTime = 5f;
			GameAction action = new ShowTipAction ( ctx.app, showTipProfile);
			ctx.viewProcesses.Get<MapOrdersResolver>().ChangeCurrentHeroOrderBy( action);
		}
	}
	
	
	public void Handle_QuestTrigger (MapQuestTrigger questTrigger)
	{
		GameAction callAction = new ActionCall(
			() =>
			{
				// The dialog, the trigger firing and the map save wait until the hero's order runs
				// this call.
				OnMapStoryDialog.Show(ctx.app, questTrigger.dialogId).StartDialog();
				questTrigger.Trigger();
				ctx.app.saveFlags.Set(SaveManager.SaveType.Map);
			});
		
		ctx.viewProcesses.Get<MapOrdersResolver>().ChangeCurrentHeroOrderBy( callAction);
	}
	
	protected override void Release()
	{
		if (ActionState.Started == actionState)
		{
			ctx.viewProcesses.Get<MapTriggersSpectator>().OnHeroEnterAreaTrigger -= Handle_AreaTrigger;
		}
		
		base.Release();
	}
}

/*
 * Runs once the map view is up. It clears fog around the hero and around active, attracting
 * encounters, cities and mines, and locks UI buttons. It may scroll the camera to the marked
 * mission's target and back, then starts trigger spectating and quest triggers and unlocks map
 * input. In the tutorial map stage it locks onto the hero and shows a tutorial tip. Otherwise it
 * resets the button lock and tries a chain of startup dialogs, each tried only while none has
 * opened. Some work runs directly in Start, before any queued step.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;

public class MapAction_Intro : ActionSequence
{
    private MapContext ctx;
    const float AUTO_SCROLL_TIME = 1.0f;
	/// <summary>
	/// Becomes true once a startup dialog has opened, or a resume entry has been handled; every
	/// later dialog check is skipped then.
	/// </summary>
	private bool _dialogOpen;

    public MapAction_Intro(MapContext ctx)
    {
        this.ctx = ctx;
	}
	
	private void TryOpenBattleDialog()
	{

        // Queued rather than run, so the check happens after the forced-update step has had its
        // chance to set _dialogOpen.
        Add(new ActionCall(() =>
        {
		    if (false == _dialogOpen && null != ctx.battleToResume)
		    {
			    // READY_TO_START comes from MapAction_EnterBattle's hero choices and reopens the
			    // battle start dialog. Any other stage, such as DIFFICULTY_STAGE from
			    // MapAction_OpenMissionDialog, reopens the difficulty dialog, using the mission
			    // before the bare battle.
			    if ((int)MapContext.BattleStage.READY_TO_START == ctx.battleToResume.stage)
			    {
				    // The three-argument constructor resets the transition info to its non-event
				    // defaults.
				    MapAction_EnterBattle enterBattleAction = new MapAction_EnterBattle(ctx.battleToResume.ctx, ctx.battleToResume.battle, ctx.battleToResume.mission);
				    enterBattleAction.Start();
			    }
			    else
			    {
				    if (null != ctx.battleToResume.mission)
				    {
					    MapAction_OpenMissionDialog dialogAction = new MapAction_OpenMissionDialog(ctx.battleToResume.ctx, ctx.battleToResume.mission);
					    dialogAction.Start();	
				    }
				    else if (ctx.battleToResume.battle.HasValue)
				    {
					    MapAction_OpenMissionDialog dialogAction = new MapAction_OpenMissionDialog(ctx.battleToResume.ctx, ctx.battleToResume.battle);
					    dialogAction.Start();	
				    }
			    }
				
				// The resume entry is cleared so it is used once, and _dialogOpen is set even if
				// neither dialog branch applied.
				ctx.battleToResume = null;
				_dialogOpen = true;
			}
        }));
	}

    public override void Start()
    {
        Add(new ActionCall(() =>
                      {
						PlayHavenHandler.StartPublisherContentRequestQueue();
						
                          ctx.fogOfWar.PostMaskCircleBounded(ctx.heroToken.position, 1);

                          foreach (var mapObject in ctx.interactiveObjects)
                          {
                              // Null objects and anything other than encounters, cities and mines
                              // are skipped.
                              if (mapObject == null || 
                                  (!(mapObject.mapEntity is MapEncounter) &&
                                   !(mapObject.mapEntity is MapCity) &&
                                      !(mapObject.mapEntity is MapMine)))
                                  continue;

                              var isActive = mapObject.mapEntity.IsActive(ctx);
                              var shouldAttract = mapObject.mapEntity.ShouldAttract(ctx);

                              if (isActive && shouldAttract)
                              {
                                  mapObject.AppearOnMap(AppearanceAnimation.None);

                                  if (ctx.fogOfWar != null && mapObject.token != null)
                                      ctx.fogOfWar.PostMaskCircleBounded(mapObject.token.position, 0);
                              }
                          }
                      }));

        // Buttons stay locked through this sequence in the tutorial; only the non-tutorial branch
        // calls ResetLock.
        Add(new ActionCall(() =>  ButtonProcessor.buttonsLocked = true));
				
			// Evaluated now, in Start, not when the queued steps run.
			var isTutorial = ctx.app.coreCtx.isTutorial && ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_3_MAP;
			
			// In the tutorial, active missions are refreshed before the marked mission is looked
			// up.
			if (isTutorial)
				ctx.missionManager.UpdateActiveMissions();

            var mission = ctx.missionManager.GetMarkedMission();
            if (mission != null)
            {
                var mapEntity = ctx.entities.FindEntityByTags<MapEntity>(mission.targetEntityId);
                if (mapEntity != null && mapEntity.childToken != null)
                {
                    // The lookup happens now, but the camera tour is queued only when no battle is
                    // waiting to be resumed.
                    if ( null == ctx.battleToResume)
                    {
                        Add(new MapAction_ScrollCameraToTokenAndBack(ctx, ctx.heroToken, mapEntity.childToken, AUTO_SCROLL_TIME));
                    }
					
					var input = ctx.viewProcesses.Get<MapInputResolver>();
					if (input != null && isTutorial)
					{
						// In the tutorial, map input is made exclusive to the marked mission's
						// target token.
						input.SetExclusiveToken(mapEntity.childToken);
					}
                }
            }
			
		Add( new ActionCall( () =>
		{
			ctx.viewProcesses.Get<MapTriggersSpectator>().BeginSpectating();
		}));
		
		Add( new MapAction_UpdateQuestTriggers(ctx));

        Add(new ActionWait1Frame());
		Add(new MapAction_UnlockMapInput(ctx));

		// Shared with the lambdas below: the forced-update step writes it, and the final publisher
		// step reads it. It stays false in the tutorial.
		bool forcedUpdateDlgOpen = false;
		if (isTutorial)
		{
			// when tutorial, first lock the map to ensure the message is the only opened dialog
			Add(new MapAction_ForcedLockOnToken(ctx, ctx.heroToken));
			
			// no events and missions guiding in tutorial
			var profile = new ShowTipAction.Profile(ctx.app.uiCamera, ShowTipAction.Profile.Behaviour.HIDE_BY_TOUCH);
			profile.title = Strings.GetString("IDS_MAP_TUTORIAL_MESSAGE_TITLE");
			profile.description = Strings.GetString("IDS_MAP_TUTORIAL_MESSAGE_BODY");
			
			var showTip = new ShowTipAction(ctx.app, profile);
			// The tip is registered in the view's action list as well as queued in this sequence.
			ctx.viewActions.Add(showTip);
			Add(showTip);
		}
		else
		{
			// unlock the buttons
			Add(new ActionCall(() =>  
			                   {
				ButtonProcessor.ResetLock();
				forcedUpdateDlgOpen = ctx.app.ShowForcedUpdateDlg();
					_dialogOpen = _dialogOpen || forcedUpdateDlgOpen;
				}));
			
			TryOpenBattleDialog();

	        Add(new ActionCall(() =>
	                {
				// The order sets the priority: runic item, event UI, daily bonus, rate-me, store
				// upgrade, time-to-upgrade, then item upgrade; the first that returns true stops
				// the rest.
				_dialogOpen = _dialogOpen || RunicItemMessageDialog.ShowDialog(ctx.app, ctx);
				_dialogOpen = _dialogOpen || GoToEvent();
				_dialogOpen = _dialogOpen || DailyBonusHandler.TryOpenDialog(ctx.app.coreCtx);
				_dialogOpen = _dialogOpen || TryOpenRateMe();
                _dialogOpen = _dialogOpen || StoreUpgradeDialog.ShowDialog(ctx.app, ctx);
                _dialogOpen = _dialogOpen || TimeToUpgradeDialog.ShowDialog(ctx.app, ctx);
                _dialogOpen = _dialogOpen || ItemUpgradeReadyDialog.ShowDialog(ctx.app, ctx);
            }));
		}
		
		Add(new ActionCall( () =>
                   {
                       PlayHavenHandler.Handle_TutorialFinishedInThisSession();
                       PlayHavenHandler.Handle_ReturnedFromDungeon();
                       PlayHavenHandler.Handle_GameLaunch();
                       PlayHavenHandler.Handle_MapLaunch(ctx.app.uiCtx.itemUnlockedLevel);

                        // The publisher queue is told to proceed only when no forced-update dialog
                        // was shown.
                        PlayHavenHandler.FinishPublisherContentRequestQueue(!forcedUpdateDlgOpen);
                   }));

		// These run during Start, before any queued step has executed.
		ctx.app.coreCtx.missionManager.OnMapShown();
		ctx.app.saveFlags.Set(SaveManager.SaveType.All);
        base.Start();
    }

    /// <summary>
    /// A null last encounter gives false; otherwise the event UI is launched and true returned only
    /// when goToEventUI is set.
    /// </summary>
    private bool GoToEvent()
    {
		if (ctx.lastEncounterInfo == null)
		{
			return false;
		}

		if (ctx.lastEncounterInfo.goToEventUI)
		{
			ctx.app.uiCtx.onMapButtonsBar.LaunchEventUI();
		}

		return ctx.lastEncounterInfo.goToEventUI;
    }
	
	/// <summary>
	/// Returns true whenever the core and quality settings allow rate-me, even on a build that is
	/// neither Google nor Amazon and shows no dialog; that still stops the later dialogs.
	/// </summary>
	private bool TryOpenRateMe()
	{
		var core = ctx.app.coreCtx;
		
		if (core.OpenRateMeDlg() && ctx.app.quality.ShowRateMe)
		{
			var buttons = new List<DialogButtonData>();
			buttons.Add( new DialogButtonData("rate_me", Strings.GetString("IDS_BTN_RATE_ME"), CustomButton.Colour.GREEN, CustomButton.Size.wide) );
			buttons.Add( new DialogButtonData("remind_me", Strings.GetString("IDS_BTN_RATE_ME_REMIND"), CustomButton.Colour.SEA, CustomButton.Size.wide) );
			
			StandardDialog dlg;
			if(AJavaTools.Properties.IsBuildGoogle())
			{
				dlg = StandardDialog.ShowDialog(ctx.app, buttons,
				                                Strings.GetString("IDS_RATE_ME_TITLE"), Strings.GetString("IDS_RATE_ME_TEXT") + " " + AJavaTools.UI.GetString("you_will_also_receive_5_zenmetor_credits_ex"), true);
			}
			else if(AJavaTools.Properties.IsBuildAmazon())
			{
				dlg = StandardDialog.ShowDialog(ctx.app, buttons,
				                                Strings.GetString("IDS_RATE_ME_TITLE"), Strings.GetString("IDS_RATE_ME_TEXT"), true);
			}
			else
			{
				dlg = null;
			}

			if (null != dlg)
			{
				// Presses are ignored once the app is no longer valid. "rate_me" calls RateMe,
				// while "remind_me" and the close button both call RateMeRemind.
				dlg.ButtonPressed += (id)=>
				{
					if (App.IsValid(ctx.app))
					{
						if ("rate_me" == id) 
						{        
							core.RateMe();
						} 
						else if("remind_me" == id) 
						{
							core.RateMeRemind();
						}
					}
				};

				dlg.OnCloseButtonPressed += () =>
				{
					if (App.IsValid(ctx.app))
					{
						core.RateMeRemind();
					}
				};
			}			
			return true;
		}
		return false;
	}
}

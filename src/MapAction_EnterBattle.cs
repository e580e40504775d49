/*
 * Shows the battle start dialog for a map battle or mission and routes the player's choice.
 * Starting the battle switches to the dungeon. Back reopens the event UI or the mission dialog.
 * The hero choices open a hero UI screen and may record a battle to resume later. The three
 * constructors differ only in how the transition info is filled. Finish is called only on the
 * Close and StartMission paths.
 */
using System;

public class MapAction_EnterBattle : GameAction
{
	private MapContext _ctx;
	private BattleInfo? _battle;
	private Mission _mission;
    /// <summary>
    /// Default transition: not an event, difficulty 0, loot not postponed.
    /// </summary>
    private BattleTransitionInfo _battleTransitionInfo = new BattleTransitionInfo();
	public MapAction_EnterBattle (MapContext ctx, BattleInfo? battle, Mission mission)
	{
		_ctx = ctx;			
		_battle = battle;
		_mission = mission;
	}

    /// <summary>
    /// backToEvent sets isEvent, which makes Back reopen the event UI instead of a mission dialog.
    /// </summary>
    public MapAction_EnterBattle(MapContext ctx, BattleInfo? battle, Mission mission, bool backToEvent, int eventDifficulty)
    {
		_ctx = ctx;			
		_battle = battle;
		_mission = mission;
        _battleTransitionInfo.isEvent = backToEvent;
        _battleTransitionInfo.eventDifficulty = eventDifficulty;
    }

    public MapAction_EnterBattle(MapContext ctx, BattleInfo? battle, Mission mission, BattleTransitionInfo battleTransitionInfo)
    {
		_ctx = ctx;			
		_battle = battle;
		_mission = mission;
        _battleTransitionInfo = battleTransitionInfo;
    }
	
	private void Handle_BattleStart()
	{
		// Waits one frame, then unlocks input and finishes this action before storing the chosen
		// encounter and leaving for the dungeon.
		var seq = new ActionWait1Frame();
		seq.OnFinish += (GameAction a) =>
		{
			_ctx.viewProcesses.Get<MapInputResolver>().UnlockInput();
			Finish();
			
			_ctx.SetChosenEncounterInfo(_battle.Value, _battleTransitionInfo);
			_ctx.app.SwitchToDungeonFromMap();
		};
		
		seq.Start();
	}
	
	private void Handle_DialogClose()
	{
		var seq = new ActionWait1Frame();
		seq.OnFinish += (GameAction a) =>
		{
			_ctx.viewProcesses.Get<MapInputResolver>().UnlockInput();
			Finish();
		};
		
		seq.Start();
	}
	
	private void Handle_Back()
	{
		// Priority is event, then mission, then bare battle; with none of these, Back does
		// nothing.
		if (_battleTransitionInfo.isEvent)
		{
			_ctx.app.uiCtx.onMapButtonsBar.LaunchEventUI();
		}
		else if (null != _mission)
		{
			MapAction_OpenMissionDialog dialogAction = new MapAction_OpenMissionDialog(_ctx, _mission);
			dialogAction.Start();
		}
		else if(_battle.HasValue)
		{
			MapAction_OpenMissionDialog dialogAction = new MapAction_OpenMissionDialog(_ctx, _battle);
			dialogAction.Start();
		}
	}
	
	private void Handle_BuyHero(string heroId)
	{
		GameAnalytics.Log_HERO_HIRE_TAP(heroId);
		SwitchToHeroUIScreenFromMap("Packs", heroId);	
	}

	private void Handle_TrainHero(string heroId)
	{
		SwitchToHeroUIScreenFromMap("Heroes", heroId);	
	}

	private void Handle_SpendPoints(string heroId)
	{
		SwitchToHeroUIScreenFromMap("Skills", heroId);	
	}
	
	/// <summary>
	/// Every hero screen opens with fastExit on and debugStore off; screenId is "Packs", "Heroes"
	/// or "Skills".
	/// </summary>
	private void SwitchToHeroUIScreenFromMap(string screenId, string heroId)
	{
		UIContextStartUpProfile profile = new UIContextStartUpProfile();
		profile.screenNameToStart = screenId;
		profile.currentClassHeroId = heroId;
		profile.fastExit = true;
		profile.debugStore = false;

		_ctx.app.SwitchToUIScreenFromMap(profile);	
	}
	
	protected override void Release()
	{
		base.Release();
	}
	
	private void SetupReturnData(BattleStartDialog.ResultParams resultParams)
	{
		// Event transitions record nothing. Otherwise the battle is stored at READY_TO_START, and
		// MapAction_Intro uses that to reopen this battle dialog when the map comes back.
		if(resultParams.battleTransitionInfo != null && resultParams.battleTransitionInfo.isEvent)
		{
			return;
		}
		
		_ctx.battleToResume = new MapContext.BattleStartInfo(){battle = _battle, mission = _mission, ctx = _ctx, stage = (int)MapContext.BattleStage.READY_TO_START};    		
	}
	
	public override void Start()
	{		
		// Start needs a battle: a null _battle throws here. With a mission, the title and id are
		// replaced by the mission's Easy battle, and the hero and pack ids come from the mission;
		// without one they stay empty strings.
		string battleTitle = _battle.Value.battleRef.title;
		string battleId = _battle.Value.battleRef.id;
		string multiHeroId = String.Empty;
		string multiPackId = String.Empty;
		
		if (null != _mission)
		{
			var missionDesiredDifficulty = MissionDifficulty.Easy;
			BattleRef battleRef = _mission.Battles(missionDesiredDifficulty, false);
			battleId = battleRef.id;
			battleTitle = battleRef.title;

			_mission.GetHeroInMission(_ctx.app.coreCtx, out multiHeroId, out multiPackId);
		}
		
		BattleStartDialog.ShowDialog(_ctx.app.coreCtx, battleTitle, battleId, _battleTransitionInfo, multiHeroId, multiPackId,
			(result, resultParams) => 
			{
				switch (result)
				{
					case BattleStartDialog.Result.Back:
						Handle_Back();
						break;
					case BattleStartDialog.Result.Close:
						Handle_DialogClose();
						break;
					case BattleStartDialog.Result.StartMission:
						Handle_BattleStart();
						break;
					case BattleStartDialog.Result.BuyHero:
						Handle_BuyHero(resultParams.heroId);
						// The screen switch is requested first, then the resume entry is recorded
						// in the map context.
						SetupReturnData(resultParams);
						break;
					case BattleStartDialog.Result.SpendPoints:
						Handle_SpendPoints(resultParams.heroId);
                        SetupReturnData(resultParams);
						break;
					case BattleStartDialog.Result.TrainHero:
					// TrainHero and FinishTraining both lead to the "Heroes" screen.
					case BattleStartDialog.Result.FinishTraining:
						Handle_TrainHero(resultParams.heroId);
						SetupReturnData(resultParams);
						break;
						default:
							break;
				}
				return;
			}
			);
	}
}

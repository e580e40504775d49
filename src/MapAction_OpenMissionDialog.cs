/// <summary>
/// Opens the difficulty selection dialog for a mission or, without one, a bare battle, and finishes
/// when the dialog reports a result. It finishes at once instead while the app is loading, for a
/// completed city mission, or when neither mission nor battle is set. A completed non-city mission
/// still opens the dialog. StartBattle starts MapAction_EnterBattle with the chosen battle. BuyHero
/// records a DIFFICULTY_STAGE resume entry, which MapAction_Intro uses to reopen this dialog.
/// </summary>
public class MapAction_OpenMissionDialog: GameAction 
{
	private MapContext _ctx;
	private Mission _mission;
	private BattleInfo? _battle;
	
	public MapAction_OpenMissionDialog(MapContext ctx, Mission mission)
	{
		_ctx = ctx;
		_mission = mission;
	}
	
	public MapAction_OpenMissionDialog(MapContext ctx, BattleInfo? battle)
	{
		_ctx = ctx;
		_battle = battle;
	}
	
	public override void Start()
	{
		base.Start();

		if (_ctx.app.loadingNow)
		{
			Finish();
			return;
		}

        if (null != _mission)
		{
			if (_mission.isCityMission)
			{
				if (_mission.isCompleted)
				{
					Finish();
				}
				else
				{
					DifficultySelectionDialog.ShowDialog(_ctx.app, _mission, DialogResultHandler);
				}
			}
			else
			{
				DifficultySelectionDialog.ShowDialog(_ctx.app, _mission, DialogResultHandler);
			}
		}
		else if (_battle.HasValue)
		{
			DifficultySelectionDialog.ShowDialog(_ctx.app, _battle.Value, DialogResultHandler);
		}
		else
		{
			Finish();
		}
	}

    private void SetupReturnData()
    {
        _ctx.battleToResume = new MapContext.BattleStartInfo() { battle = _battle, mission = _mission, ctx = _ctx, stage = (int)MapContext.BattleStage.DIFFICULTY_STAGE };
    }
	
	private void DialogResultHandler(DifficultySelectionDialog.ResultAction action, BattleInfo? startBattle)
	{
		switch (action)
		{
			case DifficultySelectionDialog.ResultAction.StartBattle:
				MapAction_EnterBattle enterBattleAction = new MapAction_EnterBattle(_ctx, startBattle.Value, _mission);
				enterBattleAction.Start();	
			break;
				
			case DifficultySelectionDialog.ResultAction.BuyHero:
                SetupReturnData();				
			break;
			
			case DifficultySelectionDialog.ResultAction.Close:
			break;
		}
		
		Finish();
	}
}

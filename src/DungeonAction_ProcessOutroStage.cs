/// <summary>
/// Builds the whole win sequence in the constructor, so its shape is fixed when the action is
/// created. The sequence blocks input and stops combat, collects statistics, runs loot and rewards,
/// optionally waits and then shows the win dialog. In the tutorial intro it also plays the exit
/// walk. A final step picks the next screen from the dialog result. Start only fades the music and
/// runs the queued steps. The DungeonReward field is shared by the reward and dialog steps.
/// </summary>
public class DungeonAction_ProcessOutroStage : ActionSequence
{
    private DungeonReward _reward = new DungeonReward();
    private DungeonContext _ctx;

    public DungeonAction_ProcessOutroStage(DungeonContext ctx, OutroStage outroStage)
    {
        _ctx = ctx;
        // The dialog callback sets this local and the final ActionCall reads it later. Both
        // closures share the variable, so the last step sees the player's choice. If the dialog is
        // skipped it stays Close.
        WinLoseDialog.Result resultWinLose = WinLoseDialog.Result.Close;
        // Read once here. It chooses the steps added below and is passed as forceOutro, so the
        // tutorial intro never shows the dialog.
        bool tutorialOutro = _ctx.app.coreCtx.isTutorialIntro;

        Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.BLOCKED));

        Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, delegate (Actor actor)
        {
            // Colliders on all heroes are forced off.
            actor.GetView().ForceCollider(false);
        }));

        // stop combat logic
        Add(new ActionCall(delegate()
        {
            // God mode and cleared pathfinding fields keep the fight from going on during the
            // outro. Timing stops so that time-based event points are fixed from here on.
            _ctx.processes.Get<ActorsResolver>().godMode = true;
            _ctx.processes.Get<DungeonPathfindingResolver>().ClearAllFieldsForWin();
            _ctx.processes.Get<DungeonStatisticsResolver>().checkTime = false;
        }));
        // Statistics are collected before the rewards step reads them.
        Add(new DungeonAction_CollectCombatStatistics(_ctx, DungeonStatisticsResolver.CheckPoint.FINISH_COMBAT));

        // start logic
        Add(new ActionAccord(new GameAction[]{
        	new DungeonAction_Loot(_ctx, tutorialOutro),
        	new DungeonAction_OutroReward(_ctx, _reward),
		}));

        if (!tutorialOutro)
        {
            // The delay before the win dialog comes from combat config and is skipped in the
            // tutorial intro.
            Add(new ActionDelaySec(_ctx.app.conf.combat.delayBeforeWinDialog));
        }

        // show dialog
        Add(new DungeonAction_OutroShowDialog(_ctx, _reward, tutorialOutro, 
            delegate(WinLoseDialog.Result result) {
                resultWinLose = result;
            }
        ));

        if (tutorialOutro)
        {
            // In the tutorial intro the heroes walk out after the skipped dialog.
            Add(new DungeonAction_OutroTransition(_ctx));
        }

        // close screen
        Add(new ActionCall(delegate()
        {
            // At the UI tutorial stage the tutorial is removed before the isTutorial check below.
            if (_ctx.app.coreCtx.isTutorial && _ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_5_UI)
            {
                _ctx.app.coreCtx.RemoveTutorial();
            }

            if (_ctx.app.coreCtx.isTutorial)
            {
                // In the tutorial the app moves to the next tutorial stage, and the dialog result
                // is ignored.
                _ctx.app.NextTutorialStage();
            }
            else
            {
                // handle which screen should be displayed after win dialog
                switch (resultWinLose)
                {
                    // Close and BackToMap both return to the map.
                    case WinLoseDialog.Result.Close:
                        HandleBackToMap();
                        break;
                    case WinLoseDialog.Result.BackToMap:
                        HandleBackToMap();
                        break;
                    case WinLoseDialog.Result.GoToStore:
                        HandleGoToStore();
                        break;
                    case WinLoseDialog.Result.GoToHeroes:
                        HandleGoToHeroes();
                        break;
                    case WinLoseDialog.Result.GoToInventory:
                        HandleGoToInventory();
                        break;
                    case WinLoseDialog.Result.GoToPreviewHeroPack:
                        HandleGoToPreviewHeroPack();
                        break;
                    case WinLoseDialog.Result.GoToEvents:
						HandleGoToEvents();
						break;
                }
            }
        }));
    }

    public override void Start()
    {
		// Music is faded out before any queued step runs.
		_ctx.app.soundManager.StopMusicSoft(1);
        base.Start();
    }

    private void HandleGoToStore()
    {
        _ctx.app.SwitchToStoreScreenFromDungeon();
    }

    private void HandleGoToEvents()
    {
        // The flag is set before switching to the map screen.
        _ctx.goToEventUI = true;
        _ctx.app.SwitchToMapScreenFromDungeon();
    }

    private void HandleGoToHeroes()
    {
        _ctx.app.SwitchToHeroesScreenFromDungeon();
    }

    private void HandleBackToMap()
    {
        _ctx.app.SwitchToMapScreenFromDungeon();
    }

    private void HandleGoToInventory()
    {
        _ctx.app.SwitchToInventoryScreenFromDungeon();
    }

    private void HandleGoToPreviewHeroPack()
    {
        // Without a preview hero this result returns to the map.
        Hero previewHero = _ctx.processes.Get<ActorsSpawner>().previewHero;
        if (previewHero != null)
        {
        }
        else
        {
			HandleBackToMap();
        }
    }
}

/*
 * Shows the win dialog for a prepared DungeonReward and passes the player's choice to the callback
 * before finishing. With forceOutro it skips the dialog and reports Close at once.
 */
using UnityEngine;

public class DungeonAction_OutroShowDialog : GameAction
{
    private DungeonContext ctx;
    private bool _forceOutro;
    /// <summary>
    /// Receives the dialog result, which the outro stage uses to pick the next screen.
    /// </summary>
    private System.Action<WinLoseDialog.Result> _actionResult;
    private DungeonReward _reward;

    public DungeonAction_OutroShowDialog(DungeonContext ctx, DungeonReward reward, bool forceOutro, System.Action<WinLoseDialog.Result> actionResult)
    {
        this.ctx = ctx;
        _forceOutro = forceOutro;
        _actionResult = actionResult;
        _reward = reward;
    }

    public override void Start()
    {
        base.Start();

        SoundManager.PlaySound("Win");

        if (_forceOutro)
        {
            // The result goes to the callback before Finish, so later steps see it.
            LangUtils.InvokeEvent(_actionResult, WinLoseDialog.Result.Close);
            HandleDialogClosed();
        }
        else
        {
            // The dialog reads the fields DungeonAction_OutroReward filled, so that action has to
            // run first.
            WinLoseDialog.ShowDialog(ctx.app.coreCtx, ctx.isInMission, (int)BattleResult.Win, _reward.heroesResults, _reward.lootItems, _reward.currencyReward,
                _reward.totalSoft, _reward.totalHard, delegate(WinLoseDialog.Result result)
                {
                    LangUtils.InvokeEvent(_actionResult, result);
                    HandleDialogClosed();
                });
        }
    }

    private void HandleDialogClosed()
    {
        Finish();
    }
}

using System;
using UnityEngine;

/// <summary>
/// Dialog before a battle on the map: the battle, the party and what to do next, handed to the
/// result handler with its parameters.
/// </summary>
public class BattleStartDialog : AbstractDialog
{
    public enum Result
    {
        Back,
        Close,
        StartMission,
        BuyHero,
        SpendPoints,
        TrainHero,
        FinishTraining,
    }

    /// <summary>
    /// What goes with a result: the hero it is about and the battle's transition info.
    /// </summary>
    public class ResultParams
    {
        public string heroId;
        public BattleTransitionInfo battleTransitionInfo;
    }

    protected override string GetPrefabName() { return "BattleStartDialog"; }

    public static BattleStartDialog ShowDialog(CoreContext core, string battleTitle, string battleId, BattleTransitionInfo transitionInfo,
        string multiHeroId, string multiPackId, Action<Result, ResultParams> resultHandler)
    {
        BattleStartDialog dialog = ShowDialog(core.app, "BattleStartDialog") as BattleStartDialog;
        dialog.Initialize(battleTitle, battleId, transitionInfo, multiHeroId, multiPackId, resultHandler);
        return dialog;
    }

    private void Initialize(string battleTitle, string battleId, BattleTransitionInfo transitionInfo,
        string multiHeroId, string multiPackId, Action<Result, ResultParams> resultHandler)
    {
        throw new System.NotImplementedException();
    }
}

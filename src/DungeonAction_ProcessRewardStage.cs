/*
 * Stage action that does not store its arguments and finishes as soon as it starts.
 */
using Spine.Unity;
using UnityEngine;

public class DungeonAction_ProcessRewardStage : GameAction
{
    public DungeonAction_ProcessRewardStage(DungeonContext ctx, RewardStage rewardStage)
    {
    }

    public override void Start()
    {
        base.Start();
        Finish();
    }
}

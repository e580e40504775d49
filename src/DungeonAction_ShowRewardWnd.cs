/*
 * Stage action that keeps nothing from its context and finishes as soon as it starts.
 */
using UnityEngine;

public class DungeonAction_ShowRewardWnd : GameAction
{
    public DungeonAction_ShowRewardWnd(DungeonContext ctx)
    {
    }

    public override void Start()
    {
        base.Start();
        Finish();
    }
}

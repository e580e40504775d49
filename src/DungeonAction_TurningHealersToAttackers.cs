using UnityEngine;

/// <summary>
/// Turns monster healers into attackers so that a wave of healers only can still end.
/// </summary>
public class DungeonAction_TurningHealersToAttackers : GameAction
{
    private DungeonContext _ctx;

    public DungeonAction_TurningHealersToAttackers(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}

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

    /// <summary>
    /// When every monster alive is a healer, one of them becomes an attacker.
    /// </summary>
    public override void Start()
    {
        base.Start();

        ActorsResolver resolver = _ctx.processes.Get<ActorsResolver>();
        if (0 < resolver.monstersAmount && resolver.allMonsterHealers.Count == resolver.monstersAmount)
        {
            resolver.TurnAnyHealerToAttacker(Team.MONSTERS);
        }

        Finish();
    }
}

using UnityEngine;

/// <summary>
/// Runs one combat stage from its start to the end of the fight, scripted (custom combat) or by its waves.
/// </summary>
public class DungeonAction_ProcessCombatStage : ActionSequence
{
    private DungeonContext _ctx;
    private CombatStage _stage;

    public DungeonAction_ProcessCombatStage(DungeonContext ctx, CombatStage stage)
    {
        _ctx = ctx;
        _stage = stage;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}

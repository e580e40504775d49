using UnityEngine;

/// <summary>
/// Runs one combat stage from its start to the end of the fight, scripted (custom combat) or by its waves.
/// The fight takes place in the room the party is in; input goes back to combat as it starts (a
/// scripted combat may switch it again). A scripted combat made when the stage was prepared is the
/// one that runs, as it holds what its prespawn set up.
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
        DungeonSpawnResolver spawnResolver = _ctx.processes.Get<DungeonSpawnResolver>();
        DungeonRoom room = _ctx.processes.Get<DungeonFlowResolver>().GetCurrentRoom();

        DungeonSpawnResolver.ICustomCombat custom = spawnResolver.customCombat ?? spawnResolver.CreateCustomCombat(_stage, room);
        spawnResolver.customCombat = custom;
        spawnResolver.currentCombatProgress = 0f;

        GameAction combat = custom != null ? custom.GetCombatSequence() : null;
        if (combat == null)
        {
            combat = spawnResolver.GenerateProcessCombat(_stage, _stage.GetCfg());
        }

        Add(new DungeonAction_ChangeInputMode(_ctx, CombatInputResolver.InputMode.COMBAT));
        Add(combat);
        Add(new ActionCall(() =>
        {
            spawnResolver.customCombat = null;
            spawnResolver.currentCombatProgress = 1f;
        }));

        base.Start();
    }
}

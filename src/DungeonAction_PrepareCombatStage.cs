using UnityEngine;

/// <summary>
/// Gets the coming combat of a room ready before the party reaches it (prespawned monsters and boss).
/// A scripted combat prespawns by its own sequence (it may have none); any other combat prespawns
/// its configured prespawns and a prespawned boss.
/// </summary>
public class DungeonAction_PrepareCombatStage : ActionSequence
{
    private DungeonContext _ctx;
    private CombatStage _stage;
    private DungeonRoom _room;

    public DungeonAction_PrepareCombatStage(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx = ctx;
        _stage = stage;
        _room = room;
    }

    public override void Start()
    {
        DungeonSpawnResolver spawnResolver = _ctx.processes.Get<DungeonSpawnResolver>();
        DungeonSpawnResolver.ICustomCombat custom = spawnResolver.CreateCustomCombat(_stage, _room);

        if (custom != null)
        {
            GameAction prespawn = custom.GetPrespawnSequence();
            if (prespawn != null)
            {
                Add(prespawn);
            }
        }
        else
        {
            Add(spawnResolver.GenerateGeneralPreSpawnSequence(_stage.GetCfg(), _room, false));
        }

        base.Start();
    }
}

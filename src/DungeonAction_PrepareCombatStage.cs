using UnityEngine;

/// <summary>
/// Gets the coming combat of a room ready before the party reaches it (prespawned monsters and boss).
/// A scripted combat prespawns by its own sequence; one without such a sequence, and any other
/// combat, prespawns its configured prespawns and a prespawned boss. The scripted combat made here
/// is kept in the spawn resolver, so that the combat stage runs the same one.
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
        spawnResolver.customCombat = custom;

        GameAction prespawn = custom != null ? custom.GetPrespawnSequence() : null;
        if (prespawn != null)
        {
            Add(prespawn);
        }
        else
        {
            Add(spawnResolver.GenerateGeneralPreSpawnSequence(_stage.GetCfg(), _room, false));
        }

        base.Start();
    }
}

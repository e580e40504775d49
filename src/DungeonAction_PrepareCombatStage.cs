using UnityEngine;

/// <summary>
/// Gets the coming combat of a room ready before the party reaches it (prespawned monsters and boss).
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
        throw new System.NotImplementedException();
    }
}

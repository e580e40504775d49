using UnityEngine;

/// <summary>
/// Waits until no monster is turned evil any more.
/// </summary>
public class DungeonAction_WaitTurnEvilMonsters : GameAction
{
    private DungeonContext _ctx;

    public DungeonAction_WaitTurnEvilMonsters(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}

using UnityEngine;

/// <summary>
/// Spawns the boss's custom wave with the given tag in the room.
/// </summary>
public class DungeonAction_BossSpawnCustomWave : GameAction
{
    private DungeonContext _ctx;
    private IActorHandler _boss;
    private CombatStage.Configuration _combat;
    private DungeonRoom _room;
    private string _waveTag;

    public DungeonAction_BossSpawnCustomWave(DungeonContext ctx, IActorHandler boss, CombatStage.Configuration combat, DungeonRoom room, string waveTag)
    {
        _ctx = ctx;
        _boss = boss;
        _combat = combat;
        _room = room;
        _waveTag = waveTag;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}

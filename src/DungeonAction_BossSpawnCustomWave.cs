using UnityEngine;

/// <summary>
/// Spawns the boss's custom wave with the given tag in the room, and finishes once the wave's
/// monsters are all out. A boss that is dead by then calls no wave, nor does a tag no custom wave
/// carries.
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
        base.Start();

        Actor boss = _boss.GetActor();
        CombatStage.Spawn wave = DungeonSpawnResolver.GetWaveByTag(_combat.customWaves, _waveTag);
        if (null == boss || !boss.isAlive || null == wave)
        {
            Finish();
            return;
        }

        GameAction spawn = _ctx.processes.Get<DungeonSpawnResolver>().GenerateSpawnSequence(_room, wave);
        AddChild(spawn);
        spawn.OnFinish += Finish;
        spawn.Start();
    }
}

using UnityEngine;

/// <summary>
/// Spawns one monster as its spawn profile says and hands the actor to onSpawned.
/// </summary>
public class DungeonAction_SpawnMonster : GameAction
{
    private DungeonContext _ctx;
    private MonsterSpawnProfile _profile;
    private System.Action<Actor> _onSpawned;

    public DungeonAction_SpawnMonster(DungeonContext ctx, MonsterSpawnProfile profile, System.Action<Actor> onSpawned)
    {
        _ctx = ctx;
        _profile = profile;
        _onSpawned = onSpawned;
    }

    public override void Start()
    {
        throw new System.NotImplementedException();
    }
}

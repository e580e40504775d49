using UnityEngine;

/// <summary>
/// Spawns one monster as its spawn profile says and hands the actor to onSpawned.
/// A spawn point that lies in a wall gives way to a free one of its alternatives; a monster that
/// comes with a wave (not prespawned) then heads for its rally point. A prespawned monster waits
/// for its combat out of the aggro lists and immune to hp changes, kept from walking into the
/// visible area; ActorsResolver.PrepareToCombat lifts all of it when the combat starts.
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
        base.Start();

        Spawn spawnPoint = _profile.spawnPoint;
        if (_profile.useSpawnPoint && spawnPoint != null)
        {
            Spawn valid = _ctx.processes.Get<DungeonSpawnResolver>().GetValidSpawnPoint(spawnPoint, _profile.alternativeSpawnPoints, _profile.reference.agentSize, _profile.preSpawn);
            if (valid != null)
            {
                spawnPoint = valid;
            }
        }

        Actor actor = _ctx.processes.Get<ActorsSpawner>().AddMonster(spawnPoint, _profile.reference, _ctx.currentBattle.battleRef.level);

        if (_profile.preSpawn)
        {
            Actor.State state = actor.GetState();
            state.invisibleForAggroList = true;
            state.immunity.forChangeHp = true;
            state.movingToVisibleArea = true;
        }
        else if (_profile.useRallyPoint)
        {
            Actor.State state = actor.GetState();
            state.movingToVisibleArea = true;
            state.targetPosition = UnityUtils.CutYAxis(_profile.useRallyPointInVisibleArea ? _profile.rallyPointInVisibleArea : _profile.rallyPoint);
        }

        if (_onSpawned != null)
        {
            _onSpawned(actor);
        }

        Finish();
    }
}

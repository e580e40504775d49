using UnityEngine;

/// <summary>
/// How one monster of a wave is spawned: its reference, the spawn point (with fallbacks), whether
/// it is pre-spawned, and the rally point it runs to, possibly inside the visible area.
/// </summary>
public class MonsterSpawnProfile
{
	public ClassMonsterRef reference;
	public bool preSpawn;

	public bool useSpawnPoint;
	public Spawn spawnPoint;
	public Spawn[] alternativeSpawnPoints;

	public bool useRallyPoint;
	public Vector3 rallyPoint;

	public bool useRallyPointInVisibleArea;
	public Vector3 rallyPointInVisibleArea;
}

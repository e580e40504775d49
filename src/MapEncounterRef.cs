/*
 * Holds the settings of one map encounter as plain serialized fields: region, mode, scene and wave
 * lists with their number ranges, treasure-hunt settings, and per-scene and respawn values.
 * MineRef below holds a mine's battle id, its range of owning times, and gold income settings.
 */
using UnityEngine;
[System.Serializable]
public class MapEncounterRef : ReferenceItem
{
	public string regionId;
	public string mode;
	public string assignments;
	public string locations;
	public string battlescenes;
	public int minSceneNumber;
	public int maxSceneNumber;
	public int treasureHuntQuantity;
	public string treasures;
	public string treasureHuntScene;
	public float treasureHuntChance;
	public string waves;
	public int minWaveNumber;
	public int maxWaveNumber;
	public float wavePerLevel;
	public float hitPointPerScene;
	public float respawnTime;
	public MapEncounterRef(string id) : base(id)
	{
	}
}
/// <summary>
/// Plain data for one mine: the battle to fight, how long it can be owned, and its gold income
/// period and amount.
/// </summary>
public class MineRef : ReferenceItem
{
	public string battleId;
	public float minOwningTime;
	public float maxOwningTime;
	public float goldIncomePeriod;
	public int income;
	public MineRef(string id) : base(id)
	{
	}
}

/*
 * Holds a wave's monster id lists, its count and hit point limits, delays and spawn directions.
 * After deserialization it resolves the essential and random monster ids into ClassMonsterRef
 * lists.
 */
using System.Collections.Generic;
public class WaveRef : ReferenceItem
{
	public List<string> monstersEssential;
	public List<string> monstersRandom;
	public int minMonsterPerWave;
	public int maxMonsterPerWave;
	public float monsterPerLevel;
	public int hitPointLimit;
	public int hitPointPerWave;
	public float minDelay;
	public float maxDelay;
	public float overlap;
	public List<string> spawnDirection;
	public List<ClassMonsterRef> monstersEssentialRefs = new List<ClassMonsterRef>();
	public List<ClassMonsterRef> monstersRandomRefs = new List<ClassMonsterRef>();
	public WaveRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		this.DeserializeMonsters(this.monstersEssentialRefs, this.monstersEssential);
		this.DeserializeMonsters(this.monstersRandomRefs, this.monstersRandom);
	}
	private void DeserializeMonsters(List<ClassMonsterRef> monsters, List<string> ids)
	{
		monsters.Clear();
		// Walks the ids from last to first, so [a, b, c] becomes [c, b, a]; ids with no match are
		// skipped and duplicates are kept.
		for (int i = ids.Count - 1; i >= 0; i--)
		{
			ClassMonsterRef classMonsterRef = Reference.Find<ClassMonsterRef>(ids[i]);
			if (classMonsterRef != null)
			{
				monsters.Add(classMonsterRef);
			}
		}
	}
}

/*
 * Holds item settings per rarity and, after deserialization, builds a runic XP table with one step
 * for each upgrade entry in the cache, which must already be loaded.
 */
using System.Collections.Generic;
using UnityEngine;
public class RarityRef : ReferenceItem
{
	public ItemRarity rarity;
	public int runicItemUpgradeForEvolution;
	public int runicItemStartXp;
	public int runicEvolutionCost;
	public int[] itemXp;
	public RarityRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		IList<ItemUpgradeRef> upgradeRefs = Reference.cache.upgradeRefs;
		// Holds one entry more than the number of upgrades. Each step rounds up prev × (1 +
		// KRunicXp): starting at 100 with K values 0.5 and 0.2 gives 100, 150 and 180.
		this.itemXp = new int[upgradeRefs.Count + 1];
		this.itemXp[0] = this.runicItemStartXp;
		for (int i = 1; i <= upgradeRefs.Count; i++)
		{
			this.itemXp[i] = Mathf.CeilToInt((float)this.itemXp[i - 1] + upgradeRefs[i - 1].KRunicXp * (float)this.itemXp[i - 1]);
		}
	}
}

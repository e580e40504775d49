/*
 * Describes one loot table reward row with chances per difficulty. After deserialization it packs
 * the reward into an IdAmountPair: items by id alone, currency by id and amount.
 */
using System.Collections.Generic;
using UnityEngine;
public class LootTableRewardRef : ReferenceItem
{
	public enum Type
	{
		CURRENCY,
		ITEM
	}
	public class Table
	{
		public List<LootTableRewardRef> rewards = new List<LootTableRewardRef>();
		/// <summary>
		/// Nested lists of chances, kept next to the rewards they apply to.
		/// </summary>
		public List<List<float>> probabilities;
	}
	public string lootTableId;
	public LootTableRewardRef.Type type;
	public string rewardId;
	public int amount;
	public float pEasy;
	public float pNormal;
	public float pHard;
	public App.IdAmountPair reward;
	public LootTableRewardRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		// Any type other than ITEM, which here means CURRENCY, also carries the amount.
		if (this.type == LootTableRewardRef.Type.ITEM)
		{
			this.reward = new App.IdAmountPair(this.rewardId);
			IItemRef iItemRef = Reference.FindIItemRef(this.rewardId);
		}
		else
		{
			this.reward = new App.IdAmountPair(this.rewardId, this.amount);
			BaseCurrencyRef baseCurrencyRef = Reference.Find<BaseCurrencyRef>(this.rewardId);
		}
	}
}

using System;
using System.Collections.Generic;

using Zenmetor.Localization;

/// <summary>
/// A live event. Cycled events rotate week by week; the others run from startDate to endDate.
/// specificId names the record of the event type's own settings, storeId its store.
/// </summary>
public class EventRef : ReferenceItem
{
	public string nameId;
	public GameEventType type;
	public bool isCycled;
	public DateTime startDate;
	public DateTime endDate;
	public string specificId;
	public string storeId;
	/// <summary>
	/// Ids of the event's currencies; the first one is spent in its store.
	/// </summary>
	public List<string> eventCurrencies;
	/// <summary>
	/// Event currency multipliers by difficulty, space separated.
	/// </summary>
	public string difficultyMultipliers;

	public float[] currencyMultipliers;

	public EventRef(string id) : base(id)
	{
	}

	public string name
	{
		get { return Strings.GetString(nameId); }
		private set {}
	}

	public override void OnDeserialized()
	{
		base.OnDeserialized();
		currencyMultipliers = Reference.ParseFloatValues(difficultyMultipliers);
	}

	/// <summary>
	/// Rewards the event can give at the given tier: what the boxes of its store made for that
	/// tier (the box's level) hold.
	/// </summary>
	public static List<RewardRef> GetPossibleRewards(EventRef eventRef, int tier)
	{
		var rewards = new List<RewardRef>();
		EventStoreRef store = Reference.Find<EventStoreRef>(eventRef.storeId);
		if (store == null)
			return rewards;
		foreach (EventRewardRef offer in store.GetItems())
		{
			if (offer.type != EventRewardRef.Type.BOX)
				continue;
			BoxRef box = Reference.Find<BoxRef>(offer.rewardId);
			if (box != null && box.level == tier)
				rewards.AddRange(box.randomRewards);
		}
		return rewards;
	}
}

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
	/// Rewards the event can give at the given tier.
	/// </summary>
	public static List<RewardRef> GetPossibleRewards(EventRef eventRef, int tier)
	{
		throw new NotImplementedException();
	}
}

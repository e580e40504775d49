using System.Collections.Generic;
using System.Xml;

/// <summary>
/// An offer of an event store: what it gives (type, rewardId, amount) and its price in event
/// currencies.
/// </summary>
public class EventRewardRef : ReferenceItem
{
	public enum Type
	{
		ITEM,
		REAGENT,
		MONEY,
		BOX,
		HERO,
	}

	public string storeId;
	public Type type;
	public string rewardId;
	public int amount;
	/// <summary>
	/// Price, as XML children named after the currency with the amount in c.
	/// </summary>
	public string price;

	public List<PlayerData.Currency> eventCurrencies;

	public EventRewardRef(string id) : base(id)
	{
	}

	/// <summary>
	/// Needs the currency records loaded.
	/// </summary>
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		var xmlDocument = new XmlDocument();
		eventCurrencies = ActorXmlHelper.GetUpgradeCost(MonoUtils.CreateElementFromText(xmlDocument, "price", price), int.MaxValue);
	}

	/// <summary>
	/// Price amount by currency id.
	/// </summary>
	public Dictionary<string, int> GetCurrencyDictionary()
	{
		var result = new Dictionary<string, int>();
		foreach (var c in eventCurrencies)
		{
			int amount_;
			result.TryGetValue(c.refId, out amount_);
			result[c.refId] = amount_ + c.amount;
		}
		return result;
	}
}

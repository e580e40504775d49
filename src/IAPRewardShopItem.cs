using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// What a real-money purchase gives besides its currency: items, a box, currencies or a hero pack.
/// </summary>
[XmlType("iapReward")]
public class IAPRewardShopItem : IAPShopConfigItem
{
	[XmlType("iapRewardType")]
	public enum Type
	{
		ITEMS,
		BOX,
		CURRENCIES,
		HERO,
	}

	[XmlAttribute("type")]
	public Type type;

	/// <summary>
	/// Ids of the items, box or hero pack given.
	/// </summary>
	[XmlElement("reward")]
	public List<string> rewardIds = new List<string>();

	/// <summary>
	/// Currencies given.
	/// </summary>
	[XmlElement("currency")]
	public List<PlayerData.Currency> currencies = new List<PlayerData.Currency>();

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		IAPRewardShopItem destin = dest as IAPRewardShopItem;
		destin.type = type;
		destin.rewardIds = new List<string>(rewardIds);
		destin.currencies = new List<PlayerData.Currency>(currencies);
	}

	public override ShopConfigItem Clone()
	{
		IAPRewardShopItem item = new IAPRewardShopItem();
		Override(item);
		return item;
	}

	public string GetID()
	{
		return rewardIds[0];
	}

	public List<string> GetIDs()
	{
		return rewardIds;
	}

	/// <summary>
	/// Amount by currency id; repeated currencies add up.
	/// </summary>
	public Dictionary<string, int> GetCurrencies()
	{
		var result = new Dictionary<string, int>();
		foreach (var c in currencies)
		{
			int amount;
			result.TryGetValue(c.refId, out amount);
			result[c.refId] = amount + c.amount;
		}
		return result;
	}
}

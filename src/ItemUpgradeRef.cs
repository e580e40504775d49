using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One upgrade step of the items: prices, success chance, extra currencies and the value
/// coefficients, each per item rarity (index 0 is RARITY_1).
/// </summary>
public class ItemUpgradeRef : ReferenceItem
{
	/// <summary>
	/// First upgrade level that raises the item's effect values: every upgrade does.
	/// </summary>
	public static int NUMBER_UPGRADE_WITH_EFFECT
	{
		get { return 1; }
	}

	public int number;
	public int[] softPrices;
	public int[] hardPrices;
	/// <summary>
	/// Percent chance that a soft-priced upgrade succeeds.
	/// </summary>
	public int[] softProbabilities;
	public float KRunicXp;
	public float KRarity1;
	public float KRarity2;
	public float KRarity3;
	public float KRarity4;
	public float KRarity5;
	public float KRunicRarity1;
	public float KRunicRarity2;
	public float KRunicRarity3;
	public float KRunicRarity4;
	public float KRunicRarity5;
	/// <summary>
	/// Extra currencies per rarity, as XML children named after the currency with the amount in c.
	/// </summary>
	public string currencies1;
	public string currencies2;
	public string currencies3;
	public string currencies4;
	public string currencies5;

	public float[] KRarities;
	public float[] KRunicRarities;
	public List<List<PlayerData.Currency>> currencies;

	public ItemUpgradeRef(string id) : base(id)
	{
	}

	public override void OnDeserialized()
	{
		KRarities = new float[] { KRarity1, KRarity2, KRarity3, KRarity4, KRarity5 };
		KRunicRarities = new float[] { KRunicRarity1, KRunicRarity2, KRunicRarity3, KRunicRarity4, KRunicRarity5 };
		var xmlDocument = new XmlDocument();
		currencies = new List<List<PlayerData.Currency>>();
		foreach (var text in new string[] { currencies1, currencies2, currencies3, currencies4, currencies5 })
		{
			currencies.Add(ActorXmlHelper.GetUpgradeCost(MonoUtils.CreateElementFromText(xmlDocument, "currencies", text), int.MaxValue));
		}
		base.OnDeserialized();
	}
}

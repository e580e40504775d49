using System.Xml.Serialization;

/// <summary>
/// A reagent (upgrade currency) the store sells, multiplier units at a time.
/// </summary>
[XmlType("reagent")]
public class ReagentShopItem : ShopConfigItem
{
	[XmlAttribute("price")]
	public int price;

	/// <summary>
	/// "soft" or "hard".
	/// </summary>
	[XmlAttribute("currency")]
	public string currency;

	/// <summary>
	/// Units bought for one price.
	/// </summary>
	[XmlAttribute("multiplier")]
	public int multiplier = 1;

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		ReagentShopItem destin = dest as ReagentShopItem;
		destin.price = price;
		destin.currency = currency;
		destin.multiplier = multiplier;
	}

	public override ShopConfigItem Clone()
	{
		ReagentShopItem item = new ReagentShopItem();
		Override(item);
		return item;
	}
}

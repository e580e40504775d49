using System.Xml.Serialization;

/// <summary>
/// A mystery box the store sells, singly, in packs of tryInPack, or rerolled for retryPrice hard.
/// </summary>
[XmlType("box")]
public class BoxShopItem : ShopConfigItem
{
	[XmlType("boxVisibility")]
	public enum Visibility
	{
		DEFAULT,
		ALWAYS_SHOW,
		ALWAYS_HIDE,
	}

	[XmlAttribute("price")]
	public int price;

	/// <summary>
	/// "soft" or "hard".
	/// </summary>
	[XmlAttribute("currency")]
	public string currency;

	[XmlAttribute("packPrice")]
	public int packPrice;

	[XmlAttribute("packCurrency")]
	public string packCurrency;

	[XmlAttribute("tryInPack")]
	public int tryInPack;

	[XmlAttribute("retryPrice")]
	public int retryPrice;

	[XmlAttribute("visibility")]
	public Visibility visibility;

	/// <summary>
	/// -1 marks "no previous price" until Override copies one in.
	/// </summary>
	private int _oldPrice = -1;

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		BoxShopItem destin = dest as BoxShopItem;
		destin._oldPrice = destin.price;
		destin.price = price;
		destin.currency = currency;
		destin.packPrice = packPrice;
		destin.packCurrency = packCurrency;
		destin.tryInPack = tryInPack;
		destin.retryPrice = retryPrice;
		destin.visibility = visibility;
	}

	public override ShopConfigItem Clone()
	{
		BoxShopItem item = new BoxShopItem();
		Override(item);
		return item;
	}

	public bool OnSale()
	{
		return defaultIsOnSale.HasValue ? defaultIsOnSale.Value : false;
	}

	/// <summary>
	/// Sale percentage against the price before the override, or 0 when not on sale.
	/// </summary>
	public int Sale()
	{
		if (OnSale() && _oldPrice > price)
		{
			return (int)((_oldPrice - price) * 100f / _oldPrice);
		}
		return 0;
	}
}

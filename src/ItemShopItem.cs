using System.Xml.Serialization;

/// <summary>
/// An item the store sells.
/// </summary>
[XmlType("item")]
public class ItemShopItem : ShopConfigItem
{
	[XmlType("itemVisibility")]
	public enum Visibility
	{
		DEFAULT,
		ALWAYS_SHOW,
		ALWAYS_HIDE,
	}

	/// <summary>
	/// Position in the store's lists.
	/// </summary>
	[XmlAttribute("number")]
	public int number;

	[XmlAttribute("price")]
	public int price;

	/// <summary>
	/// "soft" or "hard".
	/// </summary>
	[XmlAttribute("currency")]
	public string currency;

	/// <summary>
	/// May be picked as the featured item.
	/// </summary>
	[XmlAttribute("featured")]
	public bool featured;

	[XmlAttribute("visibility")]
	public Visibility visibility;

	/// <summary>
	/// -1 marks "no previous price" until Override copies one in.
	/// </summary>
	private int _oldPrice = -1;

	/// <summary>
	/// Price before the store override, or -1.
	/// </summary>
	public int oldPrice
	{
		get { return _oldPrice; }
	}

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		ItemShopItem destin = dest as ItemShopItem;
		destin._oldPrice = destin.price;
		destin.number = number;
		destin.price = price;
		destin.currency = currency;
		destin.featured = featured;
		destin.visibility = visibility;
	}

	public override ShopConfigItem Clone()
	{
		ItemShopItem item = new ItemShopItem();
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

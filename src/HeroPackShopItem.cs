using System.Xml.Serialization;

/// <summary>
/// A hero pack the store sells. The price grows with the pack's items and level (see
/// CoreContext.GetPriceForPack); oldPrice and oldextraPriceCoef give the price before a sale.
/// </summary>
[XmlType("heroPack")]
public class HeroPackShopItem : ShopConfigItem
{
	[XmlAttribute("price")]
	public int price;

	[XmlAttribute("oldPrice")]
	public int oldPrice;

	[XmlAttribute("extraPriceCoef")]
	public float extraPriceCoef;

	[XmlAttribute("oldextraPriceCoef")]
	public float oldextraPriceCoef;

	/// <summary>
	/// Percent off for the hero of the special discount.
	/// </summary>
	[XmlAttribute("specialDiscount")]
	public int specialDiscount;

	/// <summary>
	/// "soft" or "hard".
	/// </summary>
	[XmlAttribute("currency")]
	public string currency;

	/// <summary>
	/// Party level from which the pack can be bought.
	/// </summary>
	[XmlAttribute("unlockLevel")]
	public int unlockLevel;

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		HeroPackShopItem destin = dest as HeroPackShopItem;
		destin.price = price;
		destin.oldPrice = oldPrice;
		destin.extraPriceCoef = extraPriceCoef;
		destin.oldextraPriceCoef = oldextraPriceCoef;
		destin.specialDiscount = specialDiscount;
		destin.currency = currency;
		destin.unlockLevel = unlockLevel;
	}

	public override ShopConfigItem Clone()
	{
		HeroPackShopItem item = new HeroPackShopItem();
		Override(item);
		return item;
	}

	public bool OnSale()
	{
		return defaultIsOnSale.HasValue ? defaultIsOnSale.Value : false;
	}

	public int Price(UIContext uiContext)
	{
		return uiContext.app.coreCtx.GetPriceForPack(this);
	}

	public int OldPrice(UIContext uiContext)
	{
		return uiContext.app.coreCtx.GetOldPriceForPack(this);
	}

	/// <summary>
	/// Sale percentage of the current price against the old one, or 0 when not on sale.
	/// </summary>
	public int Sale(UIContext uiContext)
	{
		if (!OnSale())
			return 0;
		int oldPrice_ = OldPrice(uiContext);
		int price_ = Price(uiContext);
		if (oldPrice_ <= price_)
			return 0;
		return (int)((oldPrice_ - price_) * 100f / oldPrice_);
	}
}

using System.Xml.Serialization;

/// <summary>
/// A store item bought with real money through the billing plugin.
/// </summary>
public abstract class IAPShopConfigItem : ShopConfigItem
{
	/// <summary>
	/// Billing product id.
	/// </summary>
	[XmlAttribute("productId")]
	public string productId;

	/// <summary>
	/// Price shown while the billing plugin gives none.
	/// </summary>
	[XmlIgnore]
	public decimal? defaultPrice;

	[XmlIgnore]
	public string iTunesHash;

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		var destin = dest as IAPShopConfigItem;
		destin.productId = productId;
		destin.defaultPrice = defaultPrice;
	}

	/// <summary>
	/// Starts buying the product through the billing plugin; the plugin's purchase events tell
	/// how it ends.
	/// </summary>
	public void Buy()
	{
		ICInAppPurchase.GetInstance().PurchaseProduct(productId);
	}
}

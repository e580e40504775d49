using System.Xml.Serialization;

/// <summary>
/// How a hero class is offered: in the store, only through events, or not at all.
/// </summary>
[XmlType("hero")]
public class HeroShopItem : ShopConfigItem
{
	[XmlType("heroVisibility")]
	public enum Visibility
	{
		STORE,
		EVENT,
		OUT_OF_STORE,
		HIDE,
	}

	[XmlAttribute("visibility")]
	public Visibility visibility;

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		(dest as HeroShopItem).visibility = visibility;
	}

	public override ShopConfigItem Clone()
	{
		HeroShopItem item = new HeroShopItem();
		Override(item);
		return item;
	}
}

using System.Xml.Serialization;

/// <summary>
/// A runic item the store sells.
/// </summary>
[XmlType("runicItem")]
public class RunicItemShopItem : ItemShopItem
{
	public override ShopConfigItem Clone()
	{
		RunicItemShopItem item = new RunicItemShopItem();
		Override(item);
		return item;
	}
}

using System.Xml.Serialization;

/// <summary>
/// Settings carried by the store file (first entry of the Config group): event schedule, which
/// sales the map advertises, and the XP to runes rate.
/// </summary>
[XmlType("config")]
public class ConfigShopItem : ShopConfigItem
{
	/// <summary>
	/// Start of the events, parsed with the invariant culture.
	/// </summary>
	[XmlAttribute("eventStartDate")]
	public string eventStartDate;

	[XmlAttribute("eventDefaultDurationHours")]
	public int eventDefaultDurationHours;

	[XmlAttribute("eventDefaultPauseHours")]
	public int eventDefaultPauseHours;

	/// <summary>
	/// Mission that unlocks the events.
	/// </summary>
	[XmlAttribute("eventRequireMissionCompleted")]
	public string eventRequireMissionCompleted;

	[XmlAttribute("xpToRunesCoeficient")]
	public float xpToRunesCoeficient;

	[XmlElement("hcSale")]
	public bool? hcSale;

	[XmlElement("scSale")]
	public bool? scSale;

	[XmlElement("heroesSale")]
	public bool? heroesSale;

	[XmlElement("itemsSale")]
	public bool? itemsSale;

	public override void Override(ShopConfigItem dest)
	{
		base.Override(dest);
		ConfigShopItem destin = dest as ConfigShopItem;
		destin.eventStartDate = eventStartDate;
		destin.eventDefaultDurationHours = eventDefaultDurationHours;
		destin.eventDefaultPauseHours = eventDefaultPauseHours;
		destin.eventRequireMissionCompleted = eventRequireMissionCompleted;
		destin.xpToRunesCoeficient = xpToRunesCoeficient;
		destin.hcSale = hcSale;
		destin.scSale = scSale;
		destin.heroesSale = heroesSale;
		destin.itemsSale = itemsSale;
	}

	public override ShopConfigItem Clone()
	{
		ConfigShopItem item = new ConfigShopItem();
		Override(item);
		return item;
	}
}

using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// One group of the store, e.g. the hero packs or the items on sale.
/// </summary>
public class ShopConfigGroup
{
	/// <summary>
	/// Group indices of the currency purchases.
	/// </summary>
	public enum Type
	{
		HARD_PURCHASES = 1,
		SOFT_PURCHASES = 2,
	}

	/// <summary>
	/// An entry of the group, holding its shop item.
	/// </summary>
	public class Reference
	{
		[XmlAttribute("id")]
		public string id;

		/// <summary>
		/// Position of the entry in the store's lists.
		/// </summary>
		[XmlElement("order")]
		public double? order;

		[XmlElement("item")]
		public ShopConfigItem item;
	}

	[XmlAttribute("id")]
	public string id;

	[XmlElement("ref")]
	public List<Reference> itemRefs = new List<Reference>();

	/// <summary>
	/// The entry with the given id, or null.
	/// </summary>
	public Reference FindReference(string id)
	{
		return itemRefs.Find(r => r.id == id);
	}
}

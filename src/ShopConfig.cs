using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;

/// <summary>
/// The store: groups of shop items, read from a gzipped XML file. ShopGroup names the group
/// indices.
/// </summary>
[XmlRoot("store")]
public class ShopConfig
{
	/// <summary>
	/// Index of the reagents group.
	/// </summary>
	public const int REAGENT_INDEX = 5;

	[XmlElement("group")]
	public List<ShopConfigGroup> groups = new List<ShopConfigGroup>();

	/// <summary>
	/// The group with the given id, or null.
	/// </summary>
	public ShopConfigGroup FindGroup(string id)
	{
		return groups.Find(g => g.id == id);
	}

	/// <summary>
	/// Reads a store from gzipped XML.
	/// </summary>
	public static ShopConfig Load(Stream stream)
	{
		using (var gzip = new GZipStream(stream, CompressionMode.Decompress, true))
		{
			var serializer = new XmlSerializer(typeof(ShopConfig));
			return (ShopConfig)serializer.Deserialize(gzip);
		}
	}

	/// <summary>
	/// A store with the override's changes applied on top of this one.
	/// </summary>
	public ShopConfig Override(ShopOverride shopOverride)
	{
		ShopConfig result = new ShopConfig();
		foreach (ShopConfigGroup group in groups)
		{
			ShopConfigGroup copy = new ShopConfigGroup();
			copy.id = group.id;
			foreach (ShopConfigGroup.Reference itemRef in group.itemRefs)
			{
				copy.itemRefs.Add(CopyReference(itemRef));
			}
			result.groups.Add(copy);
		}

		// The changed items go on sale until the override ends; the override's new items are
		// added to their groups.
		DateTime endTime = DateTime.ParseExact(shopOverride.endDate, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		foreach (ShopConfigGroup overrideGroup in shopOverride.groups)
		{
			ShopConfigGroup group = result.FindGroup(overrideGroup.id);
			foreach (ShopConfigGroup.Reference overrideRef in overrideGroup.itemRefs)
			{
				ShopConfigGroup.Reference itemRef = group.FindReference(overrideRef.id);
				if (itemRef == null)
				{
					itemRef = CopyReference(overrideRef);
					group.itemRefs.Add(itemRef);
				}
				else
				{
					overrideRef.item.Override(itemRef.item);
					if (overrideRef.order.HasValue)
					{
						itemRef.order = overrideRef.order;
					}
				}
				itemRef.item.defaultIsOnSale = true;
				itemRef.item.overrideEndTime = endTime;
			}
		}
		return result;
	}

	private static ShopConfigGroup.Reference CopyReference(ShopConfigGroup.Reference itemRef)
	{
		ShopConfigGroup.Reference copy = new ShopConfigGroup.Reference();
		copy.id = itemRef.id;
		copy.order = itemRef.order;
		copy.item = itemRef.item.Clone();
		return copy;
	}
}

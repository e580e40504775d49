using System.Collections.Generic;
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
		throw new System.NotImplementedException();
	}
}

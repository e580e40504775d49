using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;

/// <summary>
/// Changes to the store (sales, new quantities and prices), read from a gzipped XML file and
/// applied with ShopConfig.Override.
/// </summary>
[XmlRoot("storeOverride")]
public class ShopOverride
{
	/// <summary>
	/// When the override's changes end (UTC, on the trusted clock), parsed with the invariant
	/// culture, e.g. "2014-01-08 00:00:00".
	/// </summary>
	[XmlAttribute("endDate")]
	public string endDate;

	[XmlElement("group")]
	public List<ShopConfigGroup> groups = new List<ShopConfigGroup>();

	/// <summary>
	/// Reads an override from gzipped XML.
	/// </summary>
	public static ShopOverride Load(Stream stream)
	{
		using (var gzip = new GZipStream(stream, CompressionMode.Decompress, true))
		{
			var serializer = new XmlSerializer(typeof(ShopOverride));
			return (ShopOverride)serializer.Deserialize(gzip);
		}
	}
}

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

using System.Xml.Serialization;

namespace Zenmetor.Localization
{
	/// <summary>
	/// A string id kept in configurations (serialized as the element's text) that reads as its text
	/// in the current locale when converted to string.
	/// </summary>
	[System.Serializable]
	public class LocalizedString
	{
		[XmlText]
		public string id;

		/// <summary>
		/// A missing LocalizedString reads as null.
		/// </summary>
		public static implicit operator string(LocalizedString localizedString)
		{
			return localizedString == null ? null : Strings.GetString(localizedString.id);
		}

		public override string ToString()
		{
			return Strings.GetString(id);
		}
	}
}

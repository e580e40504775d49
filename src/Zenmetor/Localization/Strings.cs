using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Zenmetor.Localization
{
	/// <summary>
	/// The string tables, one per locale: the text asset Assets/Localization/&lt;locale&gt; (an XML
	/// file, &lt;strings&gt;&lt;string id="..."&gt;text&lt;/string&gt;...&lt;/strings&gt;). The English table is
	/// the base and the current locale's table is laid over it, so an id the locale lacks reads in
	/// English. An id no table has reads as the id itself, which is why callers may pass plain
	/// English text or a format string as the id.
	/// </summary>
	public static class Strings
	{
		private const string _tablesPath = "Assets/Localization/";
		private const string _baseLocale = "en";

		private static string _locale = _baseLocale;
		private static Dictionary<string, string> _table;

		/// <summary>
		/// Setting it loads the tables again for the new locale.
		/// </summary>
		public static string Locale
		{
			get { return _locale; }
			set
			{
				_locale = value;
				Reload();
			}
		}

		/// <summary>
		/// Tables are loaded on the first lookup if nothing loaded them before.
		/// </summary>
		public static string GetString(string id)
		{
			if (_table == null)
			{
				Reload();
			}
			string text;
			if (id != null && _table.TryGetValue(id, out text))
			{
				return text;
			}
			return id;
		}

		/// <summary>
		/// The looked-up text (or the id itself) used as a composite format string.
		/// </summary>
		public static string GetStringFormat(string id, params object[] args)
		{
			return string.Format(GetString(id), args);
		}

		/// <summary>
		/// Builds the table of the current locale: the English base, then the locale's own entries.
		/// A locale without a table file leaves the English base alone.
		/// </summary>
		internal static void Reload()
		{
			var table = new Dictionary<string, string>();
			ReadTable(_baseLocale, table);
			if (_locale != _baseLocale)
			{
				ReadTable(_locale, table);
			}
			_table = table;
		}

		private static void ReadTable(string locale, Dictionary<string, string> table)
		{
			if (string.IsNullOrEmpty(locale))
			{
				return;
			}
			TextAsset asset = AssetBundlesUtils.LoadXmlTextAsset(_tablesPath + locale);
			if (asset == null)
			{
				return;
			}
			var document = new XmlDocument();
			// A null resolver stops the reader from fetching external entities or DTDs.
			document.XmlResolver = null;
			using (var reader = new XmlTextReader(new StringReader(asset.text)))
			{
				reader.XmlResolver = null;
				document.Load(reader);
			}
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				var element = node as XmlElement;
				if (element != null && element.Name == "string" && element.HasAttribute("id"))
				{
					table[element.GetAttribute("id")] = element.InnerText;
				}
			}
		}
	}
}

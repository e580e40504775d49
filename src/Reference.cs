/*
 * Static registry of reference records built from XML text assets. Build, or the step list from
 * GetActionsForBuild, runs BuildBegin, then reads each asset's table, records and record elements,
 * creating or reusing one ReferenceItem per record from its refClass and id attributes and setting
 * its members by reflection. BuildEnd then calls OnDeserialized on every record that was read.
 * Each record is registered under its class and every base class, so Find and Get work with
 * either. GetList and GetDictionary views are rebuilt after the next build or Reset; Cache is
 * replaced only by Reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

using Debug = UnityEngine.Debug;

using Zenmetor.Localization;

using UnityEngine;

public static class Reference {
	
	/// <summary>
	/// Read-only views of selected record types sorted by rank, plus loot tables grouped by id.
	/// Each is computed from GetList on first access and kept until Reset replaces the Cache; the
	/// setters ignore assigned values.
	/// </summary>
	public class Cache {
		private IList<ItemUpgradeRef> _upgradeRefs= null;
		private IList<TierRef> _tierRefs= null;
		private IList<RunicProgressRef> _runicItemProgressRefs= null;
		private IList<ProgressLevelRef> _heroLevelRefs= null;
		private IList<RarityRef> _rarityRefs= null;
		
		private Dictionary<string, LootTableRewardRef.Table> _lootTables= null;
		
		public IList<ItemUpgradeRef> upgradeRefs {
			get {
				if (_upgradeRefs == null) {
					var list= new List<ItemUpgradeRef>(Reference.GetList<ItemUpgradeRef> ());
					// Sorts a copy in ascending number order, so the shared list returned by
					// GetList keeps its own order.
					list.Sort((x, y) => x.number == y.number ? 0 : x.number < y.number ? -1 : 1);
					_upgradeRefs = list.AsReadOnly();
				}
				return _upgradeRefs;
			}
			set {}
		}
		
		public IList<TierRef> tierRefs {
			get {
				if (_tierRefs == null) {
					var list= new List<TierRef>(Reference.GetList<TierRef> ());
					list.Sort((x, y) => x.number == y.number ? 0 : x.number < y.number ? -1 : 1);
					_tierRefs = list.AsReadOnly();
				}
				return _tierRefs;
			}
			set {}
		}
		
		public IList<RunicProgressRef> runicItemProgressRefs {
			get {
				if (_runicItemProgressRefs == null) {
					var list= new List<RunicProgressRef>(Reference.GetList<RunicProgressRef> ());
					list.Sort((x, y) => x.number == y.number ? 0 : x.number < y.number ? -1 : 1);
					_runicItemProgressRefs = list.AsReadOnly();
				}
				return _runicItemProgressRefs;
			}
			set {}
		}
		
		public IList<ProgressLevelRef> heroLevelRefs {
			get {
				if (_heroLevelRefs == null) {
					var list= new List<ProgressLevelRef>(Reference.GetList<ProgressLevelRef> ());
					list.Sort((x, y) => x.number == y.number ? 0 : x.number < y.number ? -1 : 1);
					_heroLevelRefs = list.AsReadOnly();
				}
				return _heroLevelRefs;
			}
			set {}
		}
		
		public IList<RarityRef> rarityRefs {
			get {
				if (_rarityRefs == null) {
					var list= new List<RarityRef>(Reference.GetList<RarityRef> ());
					// Ordered by rarity instead of number.
					list.Sort((x, y) => x.rarity == y.rarity ? 0 : x.rarity < y.rarity ? -1 : 1);
					_rarityRefs = list.AsReadOnly();
				}
				return _rarityRefs;
			}
			set {}
		}
		
		/// <summary>
		/// Runs once. It groups every LootTableRewardRef by lootTableId in list order, then gives
		/// each table three weight lists (easy, normal, hard) with one entry per reward, each
		/// passed through RandomUtils.Normalize.
		/// </summary>
		public void InitLootTables() {
			if (_lootTables != null)
				return;
			
			_lootTables = new Dictionary<string, LootTableRewardRef.Table>();
			
			Reference.GetList<LootTableRewardRef>().ForEach(delegate(LootTableRewardRef lootTableRewardRef) {
				LootTableRewardRef.Table table;
				if (!_lootTables.TryGetValue(lootTableRewardRef.lootTableId, out table)) {
					_lootTables[lootTableRewardRef.lootTableId] = table = new LootTableRewardRef.Table();
				}					
				table.rewards.Add(lootTableRewardRef);
			});
			
			foreach (var kvp in _lootTables) {
				var table= kvp.Value;
				const int capacity= 3; // difficulty
				table.probabilities= new List<List<float>>(capacity);
				for (var i= 0; i < capacity; ++i) {
					table.probabilities.Add(new List<float>(table.rewards.Count));
				}
				table.rewards.ForEach(delegate (LootTableRewardRef lootTableRewardRef) {
					// Weights stay aligned with rewards, so reward k's hard weight is
					// probabilities[2][k].
					table.probabilities[0].Add(lootTableRewardRef.pEasy);
					table.probabilities[1].Add(lootTableRewardRef.pNormal);
					table.probabilities[2].Add(lootTableRewardRef.pHard);
				});
				for (var i= 0; i < capacity; ++i) {
					table.probabilities[i]= RandomUtils.Normalize(table.probabilities[i]);
				}
			}
		}

		/// <summary>
		/// Returns null when no reward uses that table id.
		/// </summary>
		public LootTableRewardRef.Table GetLootTableById(string lootTableId) {
			InitLootTables();
			LootTableRewardRef.Table table= null;
			_lootTables.TryGetValue(lootTableId, out table);
			return table;
		}
		
	}
	
	public static Cache cache = new Cache();
	private static bool _debug = false;
	/// <summary>
	/// Set true by BuildEnd and false by Reset.
	/// </summary>
	public static bool built = false;
	/// <summary>
	/// Collects records in read order between BuildBegin and BuildEnd, and is null outside that
	/// span, so records can only be created after BuildBegin. A record read twice is listed twice.
	/// </summary>
	private static List<ReferenceItem> _tmpAllRefs = null;
	
	/// <summary>
	/// Tries ItemRef first, then RunicRef, so an id present in both resolves to the ItemRef;
	/// returns null if neither has it.
	/// </summary>
	public static IItemRef FindIItemRef(string itemId) {
		var ir= Reference.Find<ItemRef> (itemId);
		if (ir != null)
			return ir;
		return Reference.Find<RunicRef> (itemId);
	}
	
	public static IItemRef GetIItemRef(string itemId) {
		return Reference.FindIItemRef(itemId);
	}

	/// <summary>
	/// Empties the registry completely. BuildBegin, by contrast, keeps _refs, so a new build
	/// without Reset updates existing records in place.
	/// </summary>
	public static void Reset() {
		_refs= new Dictionary<Type, Dictionary<string, ReferenceItem>> ();
		_refsAsLists.Clear();
		_refsAsDicts.Clear();
		built= false;
		_xmlElements= null;
		_xmlElementsRoot= null;
		_tmpAllRefs = null;
		_assembly= null;
		cache= new Cache();
	}
	
	#region API
	/// <summary>
	/// Built once per type from the registry and then cached. Every caller gets the same mutable
	/// List, and a type with no records gets an empty list that stays cached until the next build
	/// or Reset.
	/// </summary>
	public static List<T> GetList<T>() where T : ReferenceItem {
		if (!_refsAsLists.ContainsKey(typeof(T))) {
			Dictionary<string, ReferenceItem> dict= null;
			if (_refs.TryGetValue (typeof(T), out dict)) {
				_refsAsLists[typeof(T)] = dict.Values.Cast<T>().ToList();
			} else {
				_refsAsLists[typeof(T)] = new List<T>();
			}
		}
		return (List<T>) _refsAsLists[typeof(T)];
	}
	
	/// <summary>
	/// Same caching as GetList, but keyed by record id.
	/// </summary>
	public static Dictionary<string, T> GetDictionary<T>() where T : ReferenceItem {
		if (!_refsAsDicts.ContainsKey(typeof(T))) {
			Dictionary<string, ReferenceItem> dict= null;
			if (_refs.TryGetValue(typeof(T), out dict)) {
				_refsAsDicts[typeof(T)] = dict.Values.Cast<T>().ToDictionary(i => i.id, i => i);
			} else {
				_refsAsDicts[typeof(T)] = new Dictionary<string, T>();
			}
		}
		return (Dictionary<string, T>) _refsAsDicts[typeof(T)];
	}
	
	/// <summary>
	/// Unlike Find, a missing id is logged as an error and returns null. A type that was never
	/// registered throws KeyNotFoundException.
	/// </summary>
	public static T Get<T>(string id) where T : ReferenceItem {
		ReferenceItem result= null;
		if (!_refs[typeof(T)].TryGetValue(id, out result)) {
			Debug.LogError("Can't find reference of type " + typeof(T).Name + " by id(" + id + ")");
		}
		return (T) result;
	}
	
	/// <summary>
	/// Returns null without logging. Because AddRef also registers records under their base types,
	/// Find&lt;AbilityRef&gt; also returns AbilityHeroRef records.
	/// </summary>
	public static T Find<T>(string id) where T : ReferenceItem {
		if (_refs.ContainsKey(typeof(T)) && _refs[typeof(T)].ContainsKey(id)) {
			return (T) _refs[typeof(T)][id];
		}
		return null;
	}
	#endregion
	
	/// <summary>
	/// Memoized lookup: it searches only while referenceValid is true and reference is null. A miss
	/// sets referenceValid to false, so later calls return null without searching.
	/// </summary>
	public static T GetReferenceById<T>(string id, ref T reference, ref bool referenceValid, bool assertion) where T : ReferenceItem {
		if (referenceValid && reference == null) {
			reference= Reference.Find<T> (id);
			referenceValid= reference != null;
		}
		return reference;
	}
	
	public static T GetReferenceById<T>(string id, ref T reference, ref bool referenceValid) where T : ReferenceItem {
		return Reference.GetReferenceById(id, ref reference, ref referenceValid, true);
	}
	
	/// <summary>
	/// The asset at path plus baseName holds the part count; parts are then loaded with a numeric
	/// suffix, so a count of "3" loads baseName0, baseName1 and baseName2. Returns null when the
	/// count text is not an integer.
	/// </summary>
	public static TextAsset[] GetReferencesTextAssets(string path, string baseName) {
		var textAssetCount= AssetBundlesUtils.LoadTextAsset(path + baseName);
		int xmlFileCount;
		if (!int.TryParse(textAssetCount.text, out xmlFileCount))
			return null;
		
		var xmlTextAssets= new List<TextAsset>(xmlFileCount);
		for (var part= 0; part < xmlFileCount; ++part) {
			xmlTextAssets.Add(AssetBundlesUtils.LoadXmlTextAsset(path + baseName + part));
		}
		return xmlTextAssets.ToArray();
	}
	
	public static void BuildFromPath(string path, string baseName) {
		TextAsset[] references= GetReferencesTextAssets(path, baseName);
		if (references != null) Build(references);
	}

	/// <summary>
	/// Every attribute, refClass and id included, must match a public field or, failing that, a
	/// public property of refClass; otherwise an exception stops the build. A value that
	/// DeserializeAttribute cannot convert, signalled by null, also throws.
	/// </summary>
	private static void ReadEntityAttributes(ReferenceItem refEntity, Type refClass, string refId, Dictionary<string, string> attributes) {
		foreach (var nv in attributes) {
            var field = refClass.GetField(nv.Key);
			if (field != null) {
				var value = DeserializeAttribute(nv.Value, field.FieldType, refId);
				if (value != null) {
					field.SetValue(refEntity, value);
				} else {
					throw new Exception(string.Format("Cannot import field/property value in {0}.{1}={2}", refId, nv.Key, nv.Value));
				}
			} else {
				var prop = refClass.GetProperty(nv.Key);
				if (prop != null) {
					var value = DeserializeAttribute(nv.Value, prop.PropertyType, refId);
					if (value != null) {
						prop.SetValue(refEntity, value, null);	
					} else {
						throw new Exception(string.Format("Cannot import field/property value in {0}.{1}={2}", refId, nv.Key, nv.Value));
					}
				} else {
					Debug.LogWarning("Class " + refClass.Name + ". Attribute " + nv.Key);
					throw new Exception(string.Format("Invalid ref field/property: {0}.", nv.Key));
				}
			}
		}
    }
	
	/// <summary>
	/// Skips records with fewer than two attributes or with a missing or empty refClass or id,
	/// while an unknown class name throws. An existing record of the same class and id is reused,
	/// so a later record overrides only the attributes it lists. New records need a constructor
	/// taking the id string.
	/// </summary>
	private static void TryCreateReferenceItem(Assembly assembly, Dictionary<string, string> refAttributes) {
        if (refAttributes == null || refAttributes.Count < 2)
        {
			return;
        }

        string refClassName = "";
        string refId = "";
        if (!refAttributes.TryGetValue("refClass", out refClassName) || !refAttributes.TryGetValue("id", out refId)) {
			return;
		}
		if (string.IsNullOrEmpty(refClassName) || string.IsNullOrEmpty(refId)) {
            return;
        }

		var refClass = assembly.GetType(refClassName);
        if (refClass == null)
            throw new Exception(string.Format("Entity class {0} not found in assembly.", refClassName));

		ReferenceItem refEntity= null;
		if (_refs.ContainsKey(refClass) && _refs[refClass].ContainsKey(refId)) {
			refEntity= _refs[refClass][refId];
		}
		if (refEntity == null) {
			refEntity = (ReferenceItem)Activator.CreateInstance(refClass, refId);
		}
		
		ReadEntityAttributes(refEntity, refClass, refId, refAttributes);
		AddRef(refClass, refEntity, refId);
		// Added even when reused, so such a record gets OnDeserialized once per occurrence.
		_tmpAllRefs.Add(refEntity);
	}

	/// <summary>
	/// Expects the reader on a table element. It steps into records and then through each record
	/// sibling, passing the attributes of each to TryCreateReferenceItem; a table without records
	/// or record children is skipped.
	/// </summary>
	private static void ReadTable(XmlReader reader, System.Reflection.Assembly assembly)
    {
        if (reader.Name != "table")
        {
            return;
        }
        int recordsCount = 0;
        int.TryParse(reader.GetAttribute("recordsCount"), out recordsCount);
        var tableId = reader.GetAttribute("id");
        if (!reader.ReadToDescendant("records")) { //Move to tag records
            return;
        }
        if (!reader.ReadToDescendant("record")) //Move to first tag record
        {
			return;
		}

        var att = new Dictionary<string, string>(); // attribute name -> value of the current record
        do
        {
			// The dictionary is reused for every record, so it must be emptied; its values have
			// already been copied into the previous record's members.
			att.Clear();
			if (reader.MoveToFirstAttribute())//move cursor to first attribute and iterate over it.
			{
				do
				{
					att.Add(reader.Name, reader.Value);
				}
				while (reader.MoveToNextAttribute()); // loop for all attribute in current node.
			}
			TryCreateReferenceItem(assembly, att);
		}
		while (reader.MoveToElement()//move cursor back to the record element
               && reader.ReadToNextSibling("record"));//Move foward while records near
        reader.ReadEndElement();//close </records> node
	}

	/// <summary>
	/// _xmlElements owns every XmlElement value made during a build: parsed fragments are appended
	/// under _xmlElementsRoot, and all empty attributes share _xmlElementsEmpty.
	/// </summary>
	private static XmlDocument _xmlElements;
	private static XmlElement _xmlElementsRoot;
	private static XmlElement _xmlElementsEmpty;
	private static Assembly _assembly;
	/// <summary>
	/// _delimiters splits lists and int arrays on spaces or commas, _delimiterChars splits hero id
	/// lists on commas only, and delimiterCharsSpace splits float lists on spaces.
	/// </summary>
	private static char[] _delimiters= new char[] { ' ', ','};
	private static char[] _delimiterChars= new char[] { ',' };
	private static char[] delimiterCharsSpace= new char[] { ' ' };

	/// <summary>
	/// _refs maps each class and each of its base classes to records by id. The two caches hold
	/// GetList and GetDictionary results as object, keyed by the requested type.
	/// </summary>
	private static Dictionary<Type, Dictionary<string, ReferenceItem>> _refs= new Dictionary<Type, Dictionary<string, ReferenceItem>> ();
	private static Dictionary<Type, object> _refsAsLists= new Dictionary<Type, object> ();
	private static Dictionary<Type, object> _refsAsDicts= new Dictionary<Type, object> ();

	/// <summary>
	/// Must run before any BuildXmlRef, because it creates the record collector, the fragment
	/// document and the assembly used to resolve refClass names. It clears only the list and
	/// dictionary views, so existing records survive.
	/// </summary>
	private static void BuildBegin() {
		_refsAsLists.Clear();
		_refsAsDicts.Clear();
		_tmpAllRefs= new List<ReferenceItem>();
		_xmlElements = new XmlDocument();
		_xmlElementsRoot = _xmlElements.CreateElement("fragments");
		_xmlElements.AppendChild(_xmlElementsRoot);
		_xmlElementsEmpty = (XmlElement) _xmlElementsRoot.AppendChild(_xmlElements.CreateElement("empty"));
		_assembly = Assembly.GetExecutingAssembly();
	}

	/// <summary>
	/// Decodes one asset as UTF-8. The first node must be reference with table children; any other
	/// layout is skipped without error.
	/// </summary>
	private static void BuildXmlRef(TextAsset xmlText)
	{
        var settings = new XmlReaderSettings();
        settings.IgnoreComments = true;
        settings.IgnoreWhitespace = true;
        settings.IgnoreProcessingInstructions = true;

        XmlReader reader = XmlReader.Create(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlText.text)), settings); // open mem stream on the xml text
        if (reader != null
            && reader.Read()
            && reader.Name == "reference"
            && reader.ReadToDescendant("table")) //Move to tag table
        {
            do//foreach table
            {
				ReadTable(reader, _assembly);
            } while (reader.ReadToNextSibling("table"));
            reader.ReadEndElement();
        }
	}
	
	/// <summary>
	/// OnDeserialized runs only after all assets are read, so an override can look up records from
	/// any file, as AbilityHeroRef does with its owner class.
	/// </summary>
	private static void BuildEnd() {
		foreach (var e in _tmpAllRefs)
			e.OnDeserialized();
		_tmpAllRefs= null;
		built= true;
		_assembly= null;
	}
	
	public static void Build(TextAsset[] xmlRefFiles) {
		BuildBegin ();
		foreach (var xmlRef in xmlRefFiles)
			BuildXmlRef (xmlRef);
		BuildEnd ();
	}
	
	/// <summary>
	/// Returns Build split into steps: begin, one per asset, then end. They must run once each in
	/// list order, because every asset step reads references[index] from a shared counter rather
	/// than from its loop variable. Returns null when the count asset is not an integer.
	/// </summary>
	public static List<Action> GetActionsForBuild(string path, string baseName) {
		TextAsset[] references= GetReferencesTextAssets(path, baseName);
		if (references == null)
			return null;
		var result= new List<Action>();
		result.Add(() => {
			BuildBegin();
		});
		var index= 0;
		for (var i= 0; i < references.Length; ++i) {
			result.Add(() => {
				BuildXmlRef(references[index]);
				++index;
			});
		}
		result.Add(() => {
			BuildEnd();
		});
		return result;
	}
	
	/// <summary>
	/// Registers the record under refClass and then under each BaseType until null, so an
	/// AbilityHeroRef lands in the AbilityHeroRef, AbilityRef and ReferenceItem maps and beyond.
	/// Records of different classes that share an id replace each other in their common base maps.
	/// </summary>
	private static void AddRef(Type refClass, ReferenceItem refEntity, string refId) {
		if (refClass != null) {
			if (!_refs.ContainsKey(refClass)) {
				_refs[refClass]= new Dictionary<string, ReferenceItem>();
			}
			_refs[refClass][refId]= refEntity;
			AddRef(refClass.BaseType, refEntity, refId);
		}
	}
	
	/// <summary>
	/// Converts attribute text by target type. Primitive types get commas turned into dots, so
	/// "1,5" reads as 1.5. A List field gets a List&lt;string&gt; split on spaces and commas,
	/// XmlElement parses the text as inner XML, int[] parses each piece, and enums parse
	/// case-insensitively. Everything else goes through FormatterConverter, where a failure returns
	/// null.
	/// </summary>
	private static object DeserializeAttribute(string strAttributeValue, Type dstAttributeType, string refId) {
		if (dstAttributeType.IsPrimitive)
			strAttributeValue= strAttributeValue.Replace(",", ".");
		if (dstAttributeType.Name == "List`1")
			return strAttributeValue.Split(_delimiters).ToList();
		if (dstAttributeType.Name == "XmlElement") {
			if (string.IsNullOrEmpty(strAttributeValue))
				return _xmlElementsEmpty;
			
			var elem= _xmlElements.CreateElement("element");
			
			// On malformed XML the error is logged, and the still-empty element is appended and
			// returned.
			try {
				elem.InnerXml = strAttributeValue;
			} catch (Exception ex) {
				Debug.LogError("Error parsing xmlParams node for " + refId + ": " + strAttributeValue + ". " + ex.Message);
			}
			
			return _xmlElementsRoot.AppendChild(elem);
		}
		if (dstAttributeType.Name == "Int32[]") {
			var sa= strAttributeValue.Split(_delimiters);
			var result= new int[sa.Length];
			for (var i= 0; i < sa.Length; ++i)
				result[i]= int.Parse(sa[i]);
			return result;
		}
		if (dstAttributeType.IsEnum) {
			return Enum.Parse(dstAttributeType, strAttributeValue, true);
		}
		
		try {
			var fc= new FormatterConverter();
			return fc.Convert(strAttributeValue, dstAttributeType);
		} catch {
			return null;
		}
	}
	
	/// <summary>
	/// Splits on commas only and drops ids with no ClassHeroRef. Pieces are not trimmed, so "a, b"
	/// looks up " b".
	/// </summary>
	public static List<ClassHeroRef> DeserializeHeroes(string idsStr) {
		var result= new List<ClassHeroRef>();
		var idsSplit= idsStr.Split(_delimiterChars);
		for (var i= 0; i < idsSplit.Length; ++i) {
			var hero= Reference.Find<ClassHeroRef>(idsSplit[i]);
			if (hero != null) result.Add(hero);
		}
		
		return result;
	}
	
	/// <summary>
	/// Always returns limit values, zero-filled, and reads at most limit space-separated numbers in
	/// invariant culture. For example, "2 4" with limit 3 gives {2, 4, 0}, and "1 2 3 4" gives {1,
	/// 2, 3}. A non-numeric piece throws FormatException.
	/// </summary>
	public static float[] ParseFloatValues(string strValues, int limit) {
		var values = new float[limit];
		for (var i = 0; i < limit; i++) {
			values[i] = 0;
		}
		
		if (!string.IsNullOrEmpty(strValues)) {
			var index = 0;
			var split = strValues.Split(delimiterCharsSpace);
			foreach (var scValue in split) {
				var value = scValue.Trim();
			    if (!string.IsNullOrEmpty(value)) {
					values[index] = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
					++index;
				}
				if (limit == index) {
					break;
				}
			}
		}
		
		return values;
	}

    /// <summary>
    /// Same parsing without a limit. A null or empty string gives an empty array, which BattleRef
    /// pads to three zeros.
    /// </summary>
    public static float[] ParseFloatValues(string values)
    {
        var valuesList = new List<float>();
        if (!string.IsNullOrEmpty(values))
        {                        
            var split = values.Split(delimiterCharsSpace);
            foreach (var scValue in split)
            {
                var value = scValue.Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    valuesList.Add((float)Convert.ToDouble(value, CultureInfo.InvariantCulture));
                }                
            }
        }
        return valuesList.ToArray();

    }

}

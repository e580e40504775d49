using System.Collections.Generic;
using System.Xml;

using Zenmetor.Localization;

/// <summary>
/// An item of the reference tables. Subclasses tell the item's kind (weapon, armor, artefact...);
/// the shop may override the price the table gives.
/// </summary>
public class ItemRef : ReferenceItem, IItemRef
{
	/// <summary>
	/// Named rarities of the item tables (legendary is the fifth).
	/// </summary>
	public static class Rarity
	{
		public const ItemRarity LEGENDARY = ItemRarity.RARITY_5;
	}

	public string nameId;
	public string typeId;
	public ItemRarity rarity;
	public int level;
	public string texture;
	/// <summary>
	/// 1 when the item drops as loot; other items only come scaled to a level.
	/// </summary>
	public int inLoot;
	public string effectId = string.Empty;
	/// <summary>
	/// The three effect values, space separated.
	/// </summary>
	public string effectValues;
	public ActorProperty mainProperty = ActorProperty.UNDEFINED;
	public float mainPropertyValue = float.NaN;
	/// <summary>
	/// Extra models the item adds to its wearer, as XML children with a prefab (p), a dummy and an
	/// optional effect (fx).
	/// </summary>
	public string extraModels;

	private ItemTypeRef _typeRef;
	public float[] values;
	public List<ExtraModelData> extraModelsParsed;
	/// <summary>
	/// Main property value at the highest upgrade; filled by the core context once the upgrade
	/// tables are known.
	/// </summary>
	public float maxMainProperty;
	/// <summary>
	/// Price and currency the store sells the item for.
	/// </summary>
	public int priceShopOverride;
	public string currencyShopOverride = string.Empty;

	public ItemRef(string id) : base(id)
	{
	}

	public string name
	{
		get { return Strings.GetString(nameId); }
		private set {}
	}

	/// <summary>
	/// Resolved on first use, so records that read it while the reference is being built (e.g.
	/// RunicRef) don't depend on the row order.
	/// </summary>
	public ItemTypeRef typeRef
	{
		get
		{
			if (_typeRef == null && !string.IsNullOrEmpty(typeId))
				_typeRef = Reference.Find<ItemTypeRef>(typeId);
			return _typeRef;
		}
	}

	public int price
	{
		get { return priceShopOverride; }
	}

	public string currency
	{
		get { return currencyShopOverride; }
	}

	public override void OnDeserialized()
	{
		base.OnDeserialized();
		values = Reference.ParseFloatValues(effectValues, 3);
		var xmlDocument = new XmlDocument();
		extraModelsParsed = ActorXmlHelper.ExtraModels(MonoUtils.CreateElementFromText(xmlDocument, "extraModels", extraModels));
	}

	public void GetMainProperty(out ActorProperty property, out float value)
	{
		property = mainProperty;
		value = mainPropertyValue;
	}

	public string GetId()
	{
		return id;
	}

	public bool IsRunic()
	{
		return false;
	}

	public ItemRef GetItemRef()
	{
		return this;
	}

	public RunicRef GetRunicRef()
	{
		return null;
	}
}

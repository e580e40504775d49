using Zenmetor.Localization;

/// <summary>
/// Base of the currencies a player holds by id (reagents, speed-ups, event currencies and points).
/// </summary>
public class BaseCurrencyRef : ReferenceItem
{
	public string nameId;
	public string texture;
	public ItemRarity rarity;
	/// <summary>
	/// Prefab of the currency's loot in the dungeon.
	/// </summary>
	public string lootPrefab;

	public BaseCurrencyRef(string id) : base(id)
	{
	}

	public string name
	{
		get { return Strings.GetString(nameId); }
		private set {}
	}

	/// <summary>
	/// The rarity as an index of the per-rarity tables.
	/// </summary>
	public int GetRarityIdx()
	{
		return (int)rarity;
	}
}

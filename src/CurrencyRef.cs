/// <summary>
/// A currency found as loot: a reagent (runic 0) or a runic currency.
/// </summary>
public class CurrencyRef : BaseCurrencyRef
{
	public int runic;
	/// <summary>
	/// Scales the amounts dropped in the dungeon.
	/// </summary>
	public float lootMultiplier = 1f;

	public CurrencyRef(string id) : base(id)
	{
	}
}

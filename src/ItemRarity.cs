/// <summary>
/// Item rarity, 0-based so that it indexes the per-rarity tables (colours, upgrade costs, runic
/// components). RARITY_4 is epic and RARITY_5 legendary.
/// </summary>
public enum ItemRarity
{
	RARITY_1 = 0,
	RARITY_2 = 1,
	RARITY_3 = 2,
	RARITY_4 = 3,
	RARITY_5 = 4,
	COMMON = RARITY_1,
}

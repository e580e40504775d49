/// <summary>
/// Index of a store group (ShopConfig.groups) whose sales the map buttons advertise.
/// </summary>
public enum ShopGroupIdentifiers
{
	HEROES = 4,
	ITEMS = 7,
}

/// <summary>
/// Index of a group in the store configuration (ShopConfig.groups).
/// </summary>
public enum ShopGroup
{
	BOXES = 6,
	ITEMS = 7,
	ItemsOnSale = ITEMS,
	Config = 9,
	RUNIC_ITEMS = 11,
}

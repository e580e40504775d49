/// <summary>
/// Where an item sits: in the inventory or in one of a hero's equip positions.
/// </summary>
public enum ItemSlot
{
	INVENTORY,
	HEAD,
	BODY,
	FEETS,
	MAIN_HAND,
	OFF_HAND,
	BOTH_HANDS,
	JEWEL_1,
	JEWEL_2,
}

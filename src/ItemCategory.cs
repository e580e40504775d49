/// <summary>
/// Store category of an item type; the item lists are grouped and sorted by it, in this order.
/// Each category holds the items of one kind of equip position (weapons, off-hand items, head,
/// body and feet armour, jewels).
/// </summary>
public enum ItemCategory
{
	NONE,
	WEAPON,
	OFF_HAND,
	HELMET,
	ARMOR,
	BOOTS,
	JEWEL,
}

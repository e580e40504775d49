/// <summary>
/// Store category of an item type; the item lists are grouped and sorted by it.
/// </summary>
public enum ItemCategory
{
	NONE,
}

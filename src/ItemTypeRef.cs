using System.Collections.Generic;

/// <summary>
/// Kind of item: the two slots it can go in, the hero classes allowed in each and its store
/// category.
/// </summary>
public class ItemTypeRef : ReferenceItem
{
	public ItemSlot firstSlot;
	public ItemSlot secondSlot;
	public ItemCategory storeCategory;
	/// <summary>
	/// Comma separated hero class ids allowed in the first and in the second slot.
	/// </summary>
	public string firstSlotClasses = string.Empty;
	public string secondSlotClasses = string.Empty;

	public List<ClassHeroRef> firstSlotUsers;
	public List<ClassHeroRef> secondSlotUsers;

	public ItemTypeRef(string id) : base(id)
	{
	}

	/// <summary>
	/// Needs the ClassHeroRef records; unknown ids are dropped.
	/// </summary>
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		firstSlotUsers = Reference.DeserializeHeroes(firstSlotClasses);
		secondSlotUsers = Reference.DeserializeHeroes(secondSlotClasses);
	}
}

using System.Collections.Generic;

/// <summary>
/// A hero pack: a hero of heroRef's class at level with the pack's items.
/// </summary>
public class HeroPackRef : ReferenceItem
{
	public enum PackRarity
	{
		COMMON,
		UNCOMMON,
		RARE,
		VGP,
		NOT_DUMMY,
	}

	/// <summary>
	/// Id of the hero class.
	/// </summary>
	public string heroRef;
	public PackRarity rarity;
	public int level;
	public int price;
	/// <summary>
	/// "soft" or "hard".
	/// </summary>
	public string currency;
	/// <summary>
	/// Ids of the pack's items.
	/// </summary>
	public List<string> items;

	public List<ItemRef> itemRefs;

	public HeroPackRef(string id) : base(id)
	{
	}

	/// <summary>
	/// Needs the ItemRef records; unknown or empty ids are dropped.
	/// </summary>
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		itemRefs = new List<ItemRef>();
		if (items != null)
		{
			foreach (var itemId in items)
			{
				var itemRef = string.IsNullOrEmpty(itemId) ? null : Reference.Find<ItemRef>(itemId);
				if (itemRef != null)
					itemRefs.Add(itemRef);
			}
		}
	}
}

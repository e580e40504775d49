using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// A hero class: its abilities, portrait, store ribbon and the inventory slots its screen shows.
/// </summary>
public class ClassHeroRef : ClassRef
{
	public enum Sex
	{
		male,
		female,
	}

	public Sex sex;
	public string texturePortrait;
	public string ribbonText;
	/// <summary>
	/// Ribbon colour as four space separated floats: r g b a.
	/// </summary>
	public string ribbonColour;

	private List<AbilityHeroRef> _abilitiesRef;
	/// <summary>
	/// Active abilities by their slot, 1 to 3; filled by the core context.
	/// </summary>
	public AbilityHeroRef[] cachedAbilities = new AbilityHeroRef[4];

	public ClassHeroRef(string id) : base(id)
	{
	}

	/// <summary>
	/// Abilities whose owner is this class. Gathered on first use, so AbilityHeroRef records can
	/// read it while the reference is being built, whatever the row order.
	/// </summary>
	public List<AbilityHeroRef> abilitiesRef
	{
		get
		{
			if (_abilitiesRef == null)
			{
				_abilitiesRef = (from a in Reference.GetList<AbilityHeroRef>()
				where a.ownerId == id
				select a).ToList<AbilityHeroRef>();
			}
			return _abilitiesRef;
		}
	}

	public Color colourRibbon
	{
		get
		{
			var v = Reference.ParseFloatValues(ribbonColour, 4);
			return new Color(v[0], v[1], v[2], v[3]);
		}
	}

	private Dictionary<ItemSlotGUI, ItemSlot> _guiSlotToSlotMap;
	private Dictionary<ItemSlotGUI, ItemCategory> _guiSlotToCategoryMap;
	private Dictionary<ItemSlotGUI, List<ItemSlotGUI>> _guiSlotsHighlighting;
	private List<ItemSlotGUI> _hidedGuiSlotsList;

	/// <summary>
	/// The equip position that each slot button of the class's screen puts an item in.
	/// </summary>
	public Dictionary<ItemSlotGUI, ItemSlot> guiSlotToSlotMap
	{
		get
		{
			CacheGuiSlots();
			return _guiSlotToSlotMap;
		}
	}

	/// <summary>
	/// The store category of the items each slot button of the class takes.
	/// </summary>
	public Dictionary<ItemSlotGUI, ItemCategory> guiSlotToCategoryMap
	{
		get
		{
			CacheGuiSlots();
			return _guiSlotToCategoryMap;
		}
	}

	/// <summary>
	/// The slot buttons lit together when one is tapped: both hands for a two-handed position.
	/// </summary>
	public Dictionary<ItemSlotGUI, List<ItemSlotGUI>> guiSlotsHighlighting
	{
		get
		{
			CacheGuiSlots();
			return _guiSlotsHighlighting;
		}
	}

	/// <summary>
	/// The slot buttons the class has no item for; its screen hides them.
	/// </summary>
	public List<ItemSlotGUI> hidedGuiSlotsList
	{
		get
		{
			CacheGuiSlots();
			return _hidedGuiSlotsList;
		}
	}

	/// <summary>
	/// Builds the four slot maps on first use from the item types the class may wear, in the order
	/// of the item type records: a slot button takes the first position and category that reaches
	/// it. The item types must be built first.
	/// </summary>
	private void CacheGuiSlots()
	{
		if (_guiSlotToSlotMap != null)
		{
			return;
		}
		_guiSlotToSlotMap = new Dictionary<ItemSlotGUI, ItemSlot>();
		_guiSlotToCategoryMap = new Dictionary<ItemSlotGUI, ItemCategory>();
		_guiSlotsHighlighting = new Dictionary<ItemSlotGUI, List<ItemSlotGUI>>();
		_hidedGuiSlotsList = new List<ItemSlotGUI>();

		foreach (ItemTypeRef typeRef in Reference.GetList<ItemTypeRef>())
		{
			if (typeRef.firstSlotUsers.Contains(this))
			{
				AddGuiSlots(typeRef.firstSlot, typeRef.storeCategory);
			}
			if (typeRef.secondSlotUsers.Contains(this))
			{
				AddGuiSlots(typeRef.secondSlot, typeRef.storeCategory);
			}
		}

		foreach (ItemSlotGUI guiSlot in System.Enum.GetValues(typeof(ItemSlotGUI)))
		{
			if (guiSlot != ItemSlotGUI.NONE && !_guiSlotToSlotMap.ContainsKey(guiSlot))
			{
				_hidedGuiSlotsList.Add(guiSlot);
			}
		}
	}

	/// <summary>
	/// Ties the slot buttons that show the position to it and to the category; each of them lights
	/// all of them.
	/// </summary>
	private void AddGuiSlots(ItemSlot slot, ItemCategory category)
	{
		List<ItemSlotGUI> guiSlots = EquipingSlot.AccordingSlots(slot);
		foreach (ItemSlotGUI guiSlot in guiSlots)
		{
			if (!_guiSlotToSlotMap.ContainsKey(guiSlot))
			{
				_guiSlotToSlotMap[guiSlot] = slot;
				_guiSlotToCategoryMap[guiSlot] = category;
				_guiSlotsHighlighting[guiSlot] = guiSlots;
			}
		}
	}
}

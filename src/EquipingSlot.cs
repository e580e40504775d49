using System;
using System.Collections.Generic;

/// <summary>
/// One slot button of the hero's equipment panel: shows the item equipped there, can be selected
/// or hidden, and reports presses with its GUI slot. The static maps tie equip positions and
/// store categories to the GUI slots.
/// </summary>
[Serializable]
public class EquipingSlot
{
	public ItemSlotGUI guiSlot;
	public SpriteText slotLabel;
	/// <summary>
	/// The slot's button; hidden with the slot.
	/// </summary>
	public ButtonProcessor button;

	private MetaItem _item;
	private bool _selected;

	public event Action<ItemSlotGUI> OnGUISlotPressed;

	/// <summary>
	/// Item shown in the slot; null for an empty slot.
	/// </summary>
	public MetaItem item
	{
		get { return _item; }
		set { _item = value; }
	}

	public bool selected
	{
		get { return _selected; }
		set { _selected = value; }
	}

	/// <summary>
	/// Starts reporting the button's presses.
	/// </summary>
	public void Init()
	{
		button.OnButtonPressed += Handle_ButtonPressed;
	}

	/// <summary>
	/// Hides the slot's button, or shows it again.
	/// </summary>
	public void SetHided(bool hided)
	{
		UnityUtils.SetVisible(button.gameObject, !hided);
	}

	private void Handle_ButtonPressed()
	{
		LangUtils.InvokeEvent(OnGUISlotPressed, guiSlot);
	}

	/// <summary>
	/// GUI slots that show an item equipped at the given position: both hands' slots for a
	/// two-handed position, none for the inventory.
	/// </summary>
	public static List<ItemSlotGUI> AccordingSlots(ItemSlot slot)
	{
		var result = new List<ItemSlotGUI>();
		switch (slot)
		{
		case ItemSlot.HEAD:
			result.Add(ItemSlotGUI.HEAD);
			break;
		case ItemSlot.BODY:
			result.Add(ItemSlotGUI.BODY);
			break;
		case ItemSlot.FEETS:
			result.Add(ItemSlotGUI.FEETS);
			break;
		case ItemSlot.MAIN_HAND:
			result.Add(ItemSlotGUI.MAIN_HAND);
			break;
		case ItemSlot.OFF_HAND:
			result.Add(ItemSlotGUI.OFF_HAND);
			break;
		case ItemSlot.BOTH_HANDS:
			result.Add(ItemSlotGUI.MAIN_HAND);
			result.Add(ItemSlotGUI.OFF_HAND);
			break;
		case ItemSlot.JEWEL_1:
			result.Add(ItemSlotGUI.JEWEL_1);
			break;
		case ItemSlot.JEWEL_2:
			result.Add(ItemSlotGUI.JEWEL_2);
			break;
		}
		return result;
	}

	/// <summary>
	/// Store category listed when the GUI slot is tapped with no hero chosen.
	/// </summary>
	public static ItemCategory AccordingDefaultCategory(ItemSlotGUI guiSlot)
	{
		switch (guiSlot)
		{
		case ItemSlotGUI.HEAD:
			return ItemCategory.HELMET;
		case ItemSlotGUI.BODY:
			return ItemCategory.ARMOR;
		case ItemSlotGUI.FEETS:
			return ItemCategory.BOOTS;
		case ItemSlotGUI.MAIN_HAND:
			return ItemCategory.WEAPON;
		case ItemSlotGUI.OFF_HAND:
			return ItemCategory.OFF_HAND;
		case ItemSlotGUI.JEWEL_1:
		case ItemSlotGUI.JEWEL_2:
			return ItemCategory.JEWEL;
		}
		return ItemCategory.NONE;
	}
}

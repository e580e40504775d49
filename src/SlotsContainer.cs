/*
 * Shows a hero's equipment slots along with a level plate, stats and a silhouette. Init collects
 * the EquipingSlot of each child initializer into a map keyed by GUI slot, and it must run before
 * SetHero, which clears every slot and refills the slots from the hero's equipped items.
 * HighlightSlots selects at most one slot and shows its item in the preview; slot taps are passed
 * on through SlotGUISelected.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SlotsContainer : MonoBehaviour
{
	#region Public properties

	public SelectedItemPreview itemPreview;
	public LevelPlate levelPlate;
	public StatsBoard statsBoard;
	public SimpleSprite maleSiluette;
	public SimpleSprite femaleSiluette;
	/// <summary>
	/// Each GUI slot maps to one EquipingSlot; a later initializer with the same GUI slot replaces
	/// the earlier one.
	/// </summary>
	private Dictionary<ItemSlotGUI, EquipingSlot> _slotsButtons = new Dictionary<ItemSlotGUI, EquipingSlot>();

	public ItemSlotGUI highlightedSlot
	{
		get;
		private set;
	}


	#endregion

	#region Events
	public event System.Action<ItemSlotGUI> SlotGUISelected;
	#endregion

	#region Public methods

	public void HighlightSlots(ItemSlotGUI slot)
	{
		List<ItemSlotGUI> slotsList = new List<ItemSlotGUI>();
		slotsList.Add(slot);
		HighlightSlots(slotsList);
	}
	public void HighlightSlots(List<ItemSlotGUI> slotsList)
	{
		foreach (var s in _slotsButtons)
		{
			s.Value.selected = false;
		}

		// Only the first entry of the list can be selected; later entries are ignored.
		for (int i = 0; i < slotsList.Count; i++)
		{
			if (_slotsButtons.ContainsKey(slotsList[i]) && i == 0)
			{
				_slotsButtons[slotsList[i]].selected = true;
			}
		}

		// An empty list or an unknown first slot sets NONE and clears the preview.
		if ((slotsList.Count > 0) && _slotsButtons.ContainsKey(slotsList[0]))
		{
			itemPreview.currentItem = _slotsButtons[slotsList[0]].item;
			highlightedSlot = slotsList[0];
		}
		else
		{
			highlightedSlot = ItemSlotGUI.NONE;
			itemPreview.currentItem = null;
		}

	}
	
	private void SetSlotsText(string text)
	{
		foreach (var s in _slotsButtons)
		{
			s.Value.slotLabel.Text = text;
		}
	}

	public void Init()
	{
		highlightedSlot = ItemSlotGUI.NONE;

		EquipingSlotInitializer[] slots = this.gameObject.GetComponentsInChildren<EquipingSlotInitializer>();

		foreach (EquipingSlotInitializer item in slots)
		{
			item.GetSlot().Init();
			item.GetSlot().OnGUISlotPressed += OnSlotButtonTaped;
			_slotsButtons[item.GetSlot().guiSlot] = item.GetSlot();
		}

	}

	private void OnDestroy()
	{
		// Drops all subscribers and slot references when the object is destroyed.
		SlotGUISelected = null;
		_slotsButtons.Clear();
	}

	public void SetHero(Hero hero, CoreContext core)
	{
		levelPlate.SetHero(hero);
		statsBoard.SetHero(hero, core);

		this.levelPlate.gameObject.SetActiveRecursively(hero != null);
		this.statsBoard.gameObject.SetActiveRecursively(hero != null);

		itemPreview.currentItem = null;

		// Passing an empty list clears the selection.
		HighlightSlots(new List<ItemSlotGUI>());

		foreach(var x in _slotsButtons)
		{
			x.Value.item = null;
		}
		foreach (var x in _slotsButtons)
		{
			x.Value.SetHided(false);
		}

		// With no hero, the silhouettes are hidden and the slot labels ask for filtering instead
		// of adding.
		if (hero == null)
		{
			this.maleSiluette.gameObject.SetActiveRecursively(false);
			this.femaleSiluette.gameObject.SetActiveRecursively(false);
			SetSlotsText(Zenmetor.Localization.Strings.GetString("Tap to Filter"));
		}
		else
		{
			SetSlotsText(Zenmetor.Localization.Strings.GetString("Tap to Add"));

			ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(hero.refId);

			this.maleSiluette.gameObject.SetActiveRecursively(heroRef.sex == ClassHeroRef.Sex.male);
			this.femaleSiluette.gameObject.SetActiveRecursively(heroRef.sex == ClassHeroRef.Sex.female);

			foreach(var slot in heroRef.hidedGuiSlotsList)
			{
				if(_slotsButtons.ContainsKey(slot))
				{
					_slotsButtons[slot].SetHided(true);
				}
			}
			foreach (var equipped in core.EquipedItems(hero.refId))
			{
				MetaItem.Profile profile = new MetaItem.Profile();
				// Plain items go into the profile directly, while runic items are wrapped in a
				// MetaRunicItem first.
				if (equipped.Value is Item)
				{
					profile.itemRef = Reference.Get<ItemRef>(equipped.Value.refId);
					profile.item = equipped.Value as Item;
				}
				else if (equipped.Value is RunicItem)
				{
					profile.runicItem = new MetaRunicItem(new MetaRunicItem.Profile
					{
						runicItem = equipped.Value as RunicItem,
						runicItemRef = Reference.Get<RunicRef>(equipped.Value.refId)
					}, core);
				}
				MetaItem item = new MetaItem(profile, core);

				// One equipped item can fill several GUI slots given by AccordingSlots; slots
				// missing from the map are skipped.
				List<ItemSlotGUI> guiSlots = EquipingSlot.AccordingSlots(equipped.Key);
				foreach (var guiSlot in guiSlots)
				{
					if (_slotsButtons.ContainsKey(guiSlot))
					{
						_slotsButtons[guiSlot].item = item;
					}
				}
			}
		}
	}
	#endregion

	#region private Methods
	private void OnSlotButtonTaped(ItemSlotGUI slot)
	{
		LangUtils.InvokeEvent(SlotGUISelected, slot);
	}
	//---------------------------------------------------------------------
	public ItemSlotGUI GetItemSlot(string refID)
	{
		if (this._slotsButtons == null || this._slotsButtons.Count == 0)
			return ItemSlotGUI.NONE;

		// Returns the first slot, in dictionary order, whose item reference id matches, skipping
		// slots with no item or reference.
		foreach (var button in this._slotsButtons)
		{
			if (button.Value.item == null || button.Value.item.itemRef == null)
				continue;
			if (refID == button.Value.item.itemRef.id)
				return button.Key;
		}
		return ItemSlotGUI.NONE;
	}
	#endregion
}

/*
 * Shows a filtered, sorted list of items in a paged scroll list for three screens: inventory,
 * store and fuse. Init wires the scroll list's fill and free callbacks. SetContent then filters
 * and sorts the items and maps each row index to its item and each store category to its first
 * row. As rows are filled, each ItemStoreElement gets its item and, where the hero wears something
 * in the matching slot, a compare item. Button presses on the elements are relayed as this
 * component's public events.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ItemsList : MonoBehaviour
{
	/// <summary>
	/// Each event is raised by one Handle_ method below when the matching button on a row's
	/// ItemStoreElement is pressed.
	/// </summary>
	public event System.Action<MetaItem> OnItemBuyPressed;
	public event System.Action<MetaItem> OnItemEquipPressed;
	public event System.Action<MetaItem> OnItemSellPressed;
	public event System.Action<MetaItem> OnItemUnequipPressed;
	public event System.Action<MetaItem> OnItemUpgradePressed;
	public event System.Action<MetaItem> OnItemPicturePressed;
	public event System.Action<MetaItem> OnOpenBoxPressed;
	public event System.Action<MetaItem> OnItemAddToFusePressed;
	public event System.Action<MetaItem> OnItemRemoveFromFusePressed;
	public event System.Action OnCHEAT_Runic;
	
	public PageScrollList scrollList;
	public SpriteText emptyListSprite;
	public GameObject CHEATS_UI;
	public ButtonProcessor CHEAT_RunicButton;

	/// <summary>
	/// When true, a STORE call to SetContent keeps only runic items instead of applying the normal
	/// store filter.
	/// </summary>
	private bool runicCheatEnabled = false;
	
	private CoreContext _coreContext;
	private Hero _hero;
	
	/// <summary>
	/// First row index of each store category, filled by SetContent. Inventory and fuse lists are
	/// sorted by category, so there it marks where each category's run of rows begins.
	/// </summary>
	private Dictionary<ItemCategory, int> _categoryIndexes = new Dictionary<ItemCategory, int>();
	/// <summary>
	/// Row index to item for the current content, which the fill and free callbacks read.
	/// </summary>
	private Dictionary<int, MetaItem> _metaItemsIndexes = new Dictionary<int, MetaItem>();
	/// <summary>
	/// Refers to the list passed to SetContent, which is the same object later filtered and sorted.
	/// </summary>
	private List<MetaItem> _metaItems = new List<MetaItem>();
	
	/// <summary>
	/// Does nothing when no shown, non-empty item has this category.
	/// </summary>
	public void ScrollToCategory(ItemCategory category)
	{
		if (_categoryIndexes.ContainsKey(category))
		{
			scrollList.ScrollToItemIndexInstantly(_categoryIndexes[category]);
		}
	}
	
	/// <summary>
	/// Scans the index map for the row holding an item equal to this one (by ==) and jumps to the
	/// first match; does nothing if none matches.
	/// </summary>
	public void ScrollListToItem(MetaItem item)
	{
		foreach (var index in _metaItemsIndexes)
		{
			if (index.Value == item)
			{
				ScrollListToIndex(index.Key);
				return;
			}
		}
	}
	
	private void ScrollListToIndex(int index)
	{
		scrollList.ScrollToItemIndexInstantly(index);
	}
	
	/// <summary>
	/// Returns the first non-empty item whose itemRef id equals refID, or null if none matches.
	/// EMPTY items are skipped before itemRef is read.
	/// </summary>
	public MetaItem GetMetaItem(string refID)
	{
		foreach (var metalitem in _metaItemsIndexes)
		{
			if (!metalitem.Value.state.Has(MetaItem.State.EMPTY) &&
				metalitem.Value.itemRef.id == refID)
			{
				return metalitem.Value;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Must run before SetContent, because the scroll list can only fill or free rows once these
	/// callbacks are set.
	/// </summary>
	public void Init(CoreContext coreContext)
	{
		_coreContext = coreContext;
		scrollList.EventFillData = EventFillData;
		scrollList.EventFreeData = EventFreeData;
	}
	
	public void SetHero(Hero hero)
	{
		_hero = hero;
	}
	
	public enum ContentType
	{
		NONE,
		INVENTORY,
		STORE,
		FUSE
	}
	
	/// <summary>
	/// The caller's list is filtered and sorted in place, since _metaItems and metaItems are the
	/// same object.
	/// </summary>
	public void SetContent(List<MetaItem> metaItems, ContentType contentType)
	{
		// Saved before the list is rebuilt, so the old scroll position can be restored at the end.
		int currentIndex = scrollList.GetCurrentIndex();
		
		if (CHEATS_UI != null) UnityUtils.SetVisible(CHEATS_UI, false);
		// Handlers come off the current elements before FreeItems releases them, so none stays
		// attached to a released row.
		SubscribeStoreElements(false);
		_metaItems = metaItems;
		scrollList.FreeItems();
		_metaItemsIndexes.Clear();
		_categoryIndexes.Clear();

		if (runicCheatEnabled && contentType == ContentType.STORE)
		{
			// The predicate is negated, so it marks the items that fail the filter.
			METATypes.RemoveAll (metaItems, (metaItem) => { return !FilterPassed_CHEAT_Runic(metaItem); });
			metaItems.Sort(SortItems_Store);
		}
		else
		{
			switch (contentType)
			{
				case ContentType.INVENTORY:
					METATypes.RemoveAll (metaItems, (metaItem) => { return !FilterPassed_Inventory(metaItem); });
					metaItems.Sort(SortItems_Inventory);
					break;
				case ContentType.STORE:
					METATypes.RemoveAll (metaItems, (metaItem) => { return !FilterPassed_Store(metaItem); });
					metaItems.Sort(SortItems_Store);
					break;
				case ContentType.FUSE:
					METATypes.RemoveAll (metaItems, (metaItem) => { return !FilterPassed_Fuse(metaItem); });
					metaItems.Sort(SortItems_Fuse);
					break;
			}
		}

		// i ends as the number of rows. Example: sorted categories A, A, B give A→0 and B→2, and i
		// = 3.
		int i = 0;
		foreach (MetaItem metaItem in metaItems)
		{
			// Only the first non-empty item of a category sets its entry. Null items still get a
			// row index.
			if (metaItem != null && !metaItem.state.Has(MetaItem.State.EMPTY) &&
				!_categoryIndexes.ContainsKey(metaItem.itemRef.typeRef.storeCategory))
			{
				_categoryIndexes[metaItem.itemRef.typeRef.storeCategory] = i;
			}
			
			_metaItemsIndexes[i++] = metaItem;
		}
		
		// Rows are created here, so subscribing has to come after this and not before.
		scrollList.Init(i);
		scrollList.ScrollToItemIndexInstantly(0);
		
		SubscribeStoreElements(true);
		
		if (emptyListSprite != null)
		{
			// Reads the count after filtering.
			emptyListSprite.gameObject.SetActiveRecursively(_metaItems.Count == 0);
		}
		
		// The old position is restored only when it is not past the new row count. Example:
		// scrolled to 12 with 8 rows left, the list stays at 0.
		if (currentIndex <= i)
		{
			scrollList.ScrollToItemIndexInstantly(currentIndex);
		}
	}
	
	/// <summary>
	/// Adds or removes this component's handlers on every row's ItemStoreElement. Calls must pair
	/// up: subscribing twice would raise each event twice per press.
	/// </summary>
	private void SubscribeStoreElements(bool subscribe)
	{
		for (int i = 0; i < scrollList.Count; ++i)
		{
			IUIListObject listObject = scrollList.GetItem(i);
			// Equals(null) also catches a destroyed Unity object, which is not a plain null
			// reference.
			ItemStoreElement itemStoreElement =
				(listObject == null || listObject.Equals(null)) ?
					null : listObject.gameObject.GetComponentInChildren<ItemStoreElement>();
			if (itemStoreElement != null)
			{
				if (subscribe)
				{
					itemStoreElement.SellButtonPressed += Handle_SellItemPressed;
					itemStoreElement.EquipButtonPressed += Handle_EquipItemPressed;
					itemStoreElement.BuyButtonPressed += Handle_BuyItemPressed;
					itemStoreElement.UpgradeButtonPressed += Handle_UpgradeItemPressed;
					itemStoreElement.UnequipButtonPressed += Handle_UnequipItemPressed;
					itemStoreElement.ItemButtonPressed += Handle_PressItemPressed;
					itemStoreElement.OpenBoxButtonPressed += Handle_OpenBoxPressed;
					itemStoreElement.AddToFusePressed += Handle_AddToFusePressed;
					itemStoreElement.RemoveFromeFusePressed += Handle_RemoveFromFusePressed;
					// Lets the element reach the scroll list it sits in.
					itemStoreElement.SetScrollList(scrollList);
				}
				else
				{
					itemStoreElement.SellButtonPressed -= Handle_SellItemPressed;
					itemStoreElement.EquipButtonPressed -= Handle_EquipItemPressed;
					itemStoreElement.BuyButtonPressed -= Handle_BuyItemPressed;
					itemStoreElement.UpgradeButtonPressed -= Handle_UpgradeItemPressed;
					itemStoreElement.UnequipButtonPressed -= Handle_UnequipItemPressed;
					itemStoreElement.ItemButtonPressed -= Handle_PressItemPressed;
					itemStoreElement.OpenBoxButtonPressed -= Handle_OpenBoxPressed;
					itemStoreElement.AddToFusePressed -= Handle_AddToFusePressed;
					itemStoreElement.RemoveFromeFusePressed -= Handle_RemoveFromFusePressed;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the item the hero wears in the slot this item would be compared against. It returns
	/// null for empty items, boxes, a missing hero, or items that would go to or compare with
	/// INVENTORY.
	/// </summary>
	public MetaItem GetCompareItem(MetaItem item)
	{
		if (item.state.Has(MetaItem.State.EMPTY) || item.state.Has(MetaItem.State.BOX))
		{
			return null;
		}
		if (_hero != null)
		{
			if (_hero.WhereEquip(item.itemRef.typeRef, _coreContext) != ItemSlot.INVENTORY)
			{
				ItemSlot slot = ItemStateCalculator.GetCompareSlot(item.itemRef.typeRef, _hero.GetReference(), _coreContext);
				if (slot == ItemSlot.INVENTORY)
				{
					return null;
				}
				
				MetaItem.Profile profile = new MetaItem.Profile();
				// Takes the first worn item in that slot owned by this hero. If none matches, the
				// profile keeps its default fields and a MetaItem is still built from it.
				foreach (Item i in _coreContext.itemsPutOn)
				{
					if (i.slot == slot && i.ownerId == _hero.refId)
					{
						profile.item = i;
						profile.itemRef = Reference.Find<ItemRef>(i.refId);
						break;
					}
				}
				return new MetaItem(profile, _coreContext);
			}
		}
		return null;
	}
	
	/// <summary>
	/// Called by the scroll list when a row container needs data. Linking uiElement lets the item
	/// reach the row that currently shows it.
	/// </summary>
	private void EventFillData(IUIObject container, int index)
	{
		App app = _coreContext.app;
		ItemStoreElement itemStoreElement = container.gameObject.GetComponent<ItemStoreElement>();
		MetaItem metaItem = _metaItemsIndexes[index];
		metaItem.uiElement = itemStoreElement;
		itemStoreElement.SetItem(metaItem, GetCompareItem(metaItem));
	}
	
	private void EventFreeData(IUIObject container, int index)
	{
		// Called when a row is released, so the item no longer points at a reused container.
		_metaItemsIndexes[index].uiElement = null;
	}
	
	private void OnDestroy()
	{
		SubscribeStoreElements(false);
		
		// Clears four of the public events' subscriber lists.
		OnItemBuyPressed = null;
		OnItemEquipPressed = null;
		OnItemSellPressed = null;
		OnItemPicturePressed = null;
		
		_coreContext = null;
	}
	
	/// <summary>
	/// Negative puts item1 first. Order is boxes (higher level first), then runic items, then the
	/// rest by category ascending, level descending, rarity descending. Example: boxes of level 5
	/// and 3 give -1, so the level 5 box comes first.
	/// </summary>
	private int SortItems_Inventory(MetaItem item1, MetaItem item2)
	{
		bool item1IsBox = item1.state.Has(MetaItem.State.BOX);
		bool item2IsBox = item2.state.Has(MetaItem.State.BOX);
		
		if (item1IsBox && !item2IsBox)
		{
			return -1;
		}
		if (item2IsBox && !item1IsBox)
		{
			return 1;
		}
		if (item1IsBox && item2IsBox)
		{
			if (item1.box.boxRef.level > item2.box.boxRef.level)
			{
				return -1;
			}
			if (item1.box.boxRef.level < item2.box.boxRef.level)
			{
				return 1;
			}
			return 0;
		}

		bool item1IsRunic = item1.state.Has(MetaItem.State.RUNIC);
		bool item2IsRunic = item2.state.Has(MetaItem.State.RUNIC);
		
		if (item1IsRunic && !item2IsRunic)
		{
			return -1;
		}
		if (item2IsRunic && !item1IsRunic)
		{
			return 1;
		}
		// Among runic items, shop items come before others, and a higher shop number comes first.
		if (item1IsRunic && item2IsRunic)
		{
			bool item1InShop = item1.runicItem.state.Has(MetaRunicItem.State.INSHOP);
			bool item2InShop = item2.runicItem.state.Has(MetaRunicItem.State.INSHOP);
			if (item1InShop && item2InShop)
			{
				int itemNumber1 = item1.runicItem.shopItem.number;
				int itemNumber2 = item2.runicItem.shopItem.number;
				if (itemNumber1 > itemNumber2)
				{
					return -1;
				}
				if (itemNumber2 > itemNumber1)
				{
					return 1;
				}
				return 0;
			}
			if (item1InShop && !item2InShop)
			{
				return -1;
			}
			if (!item1InShop && item2InShop)
			{
				return 1;
			}
			return 0;			
		}

		if (item1.itemRef.typeRef.storeCategory < item2.itemRef.typeRef.storeCategory)
		{
			return -1;
		}
		if (item1.itemRef.typeRef.storeCategory > item2.itemRef.typeRef.storeCategory)
		{
			return 1;
		}
		if (item1.itemRef.level > item2.itemRef.level)
		{
			return -1;
		}
		if (item1.itemRef.level < item2.itemRef.level)
		{
			return 1;
		}
		if (item1.itemRef.rarity > item2.itemRef.rarity)
		{
			return -1;
		}
		if (item1.itemRef.rarity < item2.itemRef.rarity)
		{
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Order is plain EMPTY placeholders first, then boxes by level descending, then runic items.
	/// Regular items come last, with in-shop ones before the rest and a higher shop number first.
	/// </summary>
	private int SortItems_Store(MetaItem item1, MetaItem item2)
	{
		// Counts as empty only when EMPTY is set without BOX or RUNIC, so empty-flagged boxes and
		// runic items sort with their own group.
		bool item1Empty = item1.state.Has(MetaItem.State.EMPTY) &&
			!item1.state.Has(MetaItem.State.BOX) &&
			!item1.state.Has(MetaItem.State.RUNIC);
		bool item2Empty = item2.state.Has(MetaItem.State.EMPTY) &&
			!item2.state.Has(MetaItem.State.BOX) &&
			!item2.state.Has(MetaItem.State.RUNIC);
		
		if (item1Empty && !item2Empty)
		{
			return -1;
		}
		if (!item1Empty && item2Empty)
		{
			return 1;
		}
		
		bool item1IsBox = item1.state.Has(MetaItem.State.BOX);
		bool item2IsBox = item2.state.Has(MetaItem.State.BOX);
		
		if (item1IsBox && !item2IsBox)
		{
			return -1;
		}
		if (item2IsBox && !item1IsBox)
		{
			return 1;
		}
		if (item1IsBox && item2IsBox)
		{
			if (item1.box.boxRef.level > item2.box.boxRef.level)
			{
				return -1;
			}
			if (item1.box.boxRef.level < item2.box.boxRef.level)
			{
				return 1;
			}
			return 0;
		}
		
		bool item1IsRunic = item1.state.Has(MetaItem.State.RUNIC);
		bool item2IsRunic = item2.state.Has(MetaItem.State.RUNIC);
		
		if (item1IsRunic && !item2IsRunic)
		{
			return -1;
		}
		if (item2IsRunic && !item1IsRunic)
		{
			return 1;
		}
		
		if (item1IsRunic && item2IsRunic)
		{
			bool item1InShop = item1.runicItem.state.Has(MetaRunicItem.State.INSHOP);
			bool item2InShop = item2.runicItem.state.Has(MetaRunicItem.State.INSHOP);
			if (item1InShop && item2InShop)
			{
				int itemNumber1 = item1.runicItem.shopItem.number;
				int itemNumber2 = item2.runicItem.shopItem.number;
				if (itemNumber1 > itemNumber2)
				{
					return -1;
				}
				if (itemNumber2 > itemNumber1)
				{
					return 1;
				}
				return 0;
			}
			if (item1InShop && !item2InShop)
			{
				return -1;
			}
			if (!item1InShop && item2InShop)
			{
				return 1;
			}
			return 0;
		}
		
		// Regular items are ordered by shop number alone, never by category, level or rarity.
		bool item1InShop2 = item1.state.Has(MetaItem.State.INSHOP);
		bool item2InShop2 = item2.state.Has(MetaItem.State.INSHOP);
		if (item1InShop2 && item2InShop2)
		{
			int itemNumber1 = item1.shopItem.number;
			int itemNumber2 = item2.shopItem.number;
			if (itemNumber1 > itemNumber2)
			{
				return -1;
			}
			if (itemNumber2 > itemNumber1)
			{
				return 1;
			}
			return 0;
		}
		if (item1InShop2 && !item2InShop2)
		{
			return -1;
		}
		if (!item1InShop2 && item2InShop2)
		{
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Same category, level and rarity order as the inventory sort, without the box or runic
	/// groups, since the fuse filter drops boxes.
	/// </summary>
	private int SortItems_Fuse(MetaItem item1, MetaItem item2)
	{
		if (item1.itemRef.typeRef.storeCategory < item2.itemRef.typeRef.storeCategory)
		{
			return -1;
		}
		if (item1.itemRef.typeRef.storeCategory > item2.itemRef.typeRef.storeCategory)
		{
			return 1;
		}
		if (item1.itemRef.level > item2.itemRef.level)
		{
			return -1;
		}
		if (item1.itemRef.level < item2.itemRef.level)
		{
			return 1;
		}
		if (item1.itemRef.rarity > item2.itemRef.rarity)
		{
			return -1;
		}
		if (item1.itemRef.rarity < item2.itemRef.rarity)
		{
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// In debug mode every item passes.
	/// </summary>
	private bool FilterPassed_Store(MetaItem metaItem)
	{
		if (_coreContext.app.uiCtx.debug)
		{
			return true;
		}
		
		bool isBox = metaItem.state.Has(MetaItem.State.BOX);
		bool isRunic = metaItem.state.Has(MetaItem.State.RUNIC);
		
		if (isBox)
		{
			// With no hero, every class counts as allowed.
			bool classOk = (_hero == null) ? true : (metaItem.box.boxRef.classes.Contains(_hero.refId));
			bool levelOk = metaItem.box.boxRef.level == _coreContext.app.uiCtx.itemUnlockedLevel;
			bool boxTypeOk = BoxRef.IsStoreBoxType(metaItem.box.boxRef.type);
			
			bool alwaysShow = (metaItem.box.boxShopItem.visibility == BoxShopItem.Visibility.ALWAYS_SHOW);
			bool alwaysHide = (metaItem.box.boxShopItem.visibility == BoxShopItem.Visibility.ALWAYS_HIDE);
			
			// ALWAYS_SHOW overrides the level check and ALWAYS_HIDE overrides everything. Example:
			// a level 2 box with unlocked level 3 and ALWAYS_SHOW is shown.
			bool visibilityOk = (alwaysShow || levelOk) && !alwaysHide;
			
			return classOk && boxTypeOk && visibilityOk;
		}
		else if (isRunic)
		{
			bool owned = metaItem.runicItem.state.Has(MetaRunicItem.State.OWNED);
			bool inshop = metaItem.runicItem.state.Has(MetaRunicItem.State.INSHOP);
			// Class is checked against the type of the first component of the runic item.
			bool classOk = (_hero == null) ? true : _hero.CanEquipItem(metaItem.runicItem.reference.components[0].itemRef.typeRef);
			
			// Visibility is read only for shop items, since only they have a shopItem to read.
			bool alwaysShow = inshop ? (metaItem.runicItem.shopItem.visibility == ItemShopItem.Visibility.ALWAYS_SHOW) : false;
			bool alwaysHide = inshop ? (metaItem.runicItem.shopItem.visibility == ItemShopItem.Visibility.ALWAYS_HIDE) : false;
			
			bool emptyItem   = metaItem.state.Has(MetaItem.State.EMPTY);
			bool levelOk     = emptyItem ? true : metaItem.itemRef.level == _coreContext.app.uiCtx.itemUnlockedLevel;
			
			bool visibilityOk = (alwaysShow || levelOk) && !alwaysHide;
			
			return classOk && !owned && inshop && visibilityOk;
		}
		else
		{
			// Plain EMPTY placeholders always pass.
			if (metaItem.state.Has(MetaItem.State.EMPTY))
			{
				return true;
			}
			
			bool owned = metaItem.state.Has(MetaItem.State.OWNED);
			bool inshop = metaItem.state.Has(MetaItem.State.INSHOP);
			bool classOk = (_hero == null) ? true : _hero.CanEquipItem(metaItem.itemRef.typeRef);
			
			bool alwaysShow = inshop ? (metaItem.shopItem.visibility == ItemShopItem.Visibility.ALWAYS_SHOW) : false;
			bool alwaysHide = inshop ? (metaItem.shopItem.visibility == ItemShopItem.Visibility.ALWAYS_HIDE) : false;
			
			bool emptyItem   = metaItem.state.Has(MetaItem.State.EMPTY);
			bool levelOk     = emptyItem ? true : metaItem.itemRef.level == _coreContext.app.uiCtx.itemUnlockedLevel;
			
			bool visibilityOk = (alwaysShow || levelOk) && !alwaysHide;
			
			// Only items for sale that are not owned, fit the hero's class and pass visibility are
			// shown.
			return classOk && !owned && inshop && visibilityOk;
		}
	}
	
	private bool FilterPassed_Inventory(MetaItem metaItem)
	{
		bool isBox = metaItem.state.Has(MetaItem.State.BOX);
		bool isRunic = metaItem.state.Has(MetaItem.State.RUNIC);
		
		if (isBox)
		{
			// A box appears in the inventory only while it still has free purchases.
			bool freePurchase = metaItem.box.box.freePurchases > 0;
			bool classOk = (_hero == null) ? true : metaItem.box.boxRef.classes.Contains(_hero.refId);
			
			return classOk && freePurchase;
		}
		else if (isRunic)
		{
			bool owned = metaItem.runicItem.state.Has(MetaRunicItem.State.OWNED);
			bool putOn = _coreContext.runicItemsPutOn.Contains(metaItem.runicItem.item);
			bool classOk = (_hero == null) ? true : _hero.CanEquipItem((IEquippable)metaItem.runicItem.item);
			
			// Owned runic items show up unless they are already worn.
			return classOk && owned && !putOn;
		}
		else
		{
			bool putOn = _coreContext.itemsPutOn.Contains(metaItem.item);
			bool owned = metaItem.state.Has(MetaItem.State.OWNED);
			bool classOk = (_hero == null) ? true : _hero.CanEquipItem(metaItem.itemRef.typeRef);
			
			return classOk && owned && !putOn;
		}
	}
	
	/// <summary>
	/// Keeps owned, non-box items that are neither worn nor already in the fuse.
	/// </summary>
	private bool FilterPassed_Fuse(MetaItem metaItem)
	{
		bool box = metaItem.state.Has(MetaItem.State.BOX);
		bool inFuse = metaItem.item.IsInFuse();
		bool owned = metaItem.state.Has(MetaItem.State.OWNED);
		bool putOn = _coreContext.itemsPutOn.Contains(metaItem.item);
		
		return !box && !inFuse && owned && !putOn;
	}
	
	/// <summary>
	/// Used instead of the store filter while the runic cheat is on.
	/// </summary>
	private bool FilterPassed_CHEAT_Runic(MetaItem metaItem)
	{
		return metaItem.state.Has(MetaItem.State.RUNIC);
	}
	
	/// <summary>
	/// Each Handle_ method relays an element's press as the matching public event through
	/// LangUtils.InvokeEvent.
	/// </summary>
	private void Handle_BuyItemPressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnItemBuyPressed, metaItem);
	}

	private void Handle_SellItemPressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnItemSellPressed, metaItem);
	}

	private void Handle_EquipItemPressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnItemEquipPressed, metaItem);
	}

	private void Handle_UnequipItemPressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnItemUnequipPressed, metaItem);
	}
	
	private void Handle_UpgradeItemPressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnItemUpgradePressed, metaItem);
	}
	
	/// <summary>
	/// The element's item button is relayed as OnItemPicturePressed.
	/// </summary>
	private void Handle_PressItemPressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnItemPicturePressed, metaItem);
	}

	private void Handle_OpenBoxPressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnOpenBoxPressed, metaItem);
	}

	private void Handle_AddToFusePressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnItemAddToFusePressed, metaItem);
	}

	private void Handle_RemoveFromFusePressed(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(OnItemRemoveFromFusePressed, metaItem);
	}
}

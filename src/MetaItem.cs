using System;

/// <summary>
/// An entry of the item lists: a plain item (its reference, the owned item and the store offer), a
/// runic item or a box. Its state flags follow what it holds.
/// </summary>
public class MetaItem
{
	#region State class
	[Flags]
	public enum State
	{
		EMPTY = 0x1,
		INSHOP = 0x2,
		OWNED = 0x4,
		BOX = 0x8,
		RUNIC = 0x10,
	}
	#endregion

	#region Profile structure
	public struct Profile
	{
		public ItemRef itemRef;
		public Item item;
		public ItemShopItem shopItem;
		public MetaRunicItem runicItem;
		public MetaBox box;
	}
	#endregion

	#region Private Properties
	private CoreContext _coreContext;
	private ItemRef _itemRef;
	private Item _item;
	private ItemShopItem _shopItem;
	private MetaRunicItem _runicItem;
	private MetaBox _box;
	private FlagsWrapper<State> _state = new FlagsWrapper<State>();
	#endregion

	#region Public interface
	//---------------------------------------------------------------------
	public MetaItem(Profile profile, CoreContext coreContext)
	{
		_coreContext = coreContext;
		_itemRef = profile.itemRef;
		_item = profile.item;
		_shopItem = profile.shopItem;
		_runicItem = profile.runicItem;
		_box = profile.box;
		UpdateState();
	}
	//---------------------------------------------------------------------
	public CoreContext coreContext { get { return _coreContext; } }
	//---------------------------------------------------------------------
	/// <summary>
	/// The item reference; for a runic item, the reference of its current rarity (the fusing list's
	/// entries hold an empty runic part beside their plain item).
	/// </summary>
	public ItemRef itemRef
	{
		get
		{
			if (_runicItem != null)
			{
				if (_runicItem.item != null)
					return _runicItem.item.GetItemRef();
				return _runicItem.reference != null ? _runicItem.reference.GetItemRef() : _itemRef;
			}
			return _itemRef;
		}
		set
		{
			_itemRef = value;
			UpdateState();
		}
	}
	//---------------------------------------------------------------------
	public Item item
	{
		get { return _item; }
		set
		{
			_item = value;
			UpdateState();
		}
	}
	//---------------------------------------------------------------------
	public ItemShopItem shopItem
	{
		get { return _shopItem; }
		set
		{
			_shopItem = value;
			UpdateState();
		}
	}
	//---------------------------------------------------------------------
	public MetaRunicItem runicItem
	{
		get { return _runicItem; }
		set
		{
			_runicItem = value;
			UpdateState();
		}
	}
	//---------------------------------------------------------------------
	public MetaBox box
	{
		get { return _box; }
		set
		{
			_box = value;
			UpdateState();
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// The reference as a lootable item: the runic reference for a runic item.
	/// </summary>
	public IItemRef iitemRef
	{
		get
		{
			if (_runicItem != null)
				return _runicItem.reference;
			return _itemRef;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// The owned item, plain or runic; null when not owned.
	/// </summary>
	public IEquippable iequipable
	{
		get
		{
			if (_runicItem != null)
				return _runicItem.item;
			return _item;
		}
	}
	//---------------------------------------------------------------------
	public ItemRarity rarity
	{
		get
		{
			if (_runicItem != null && _runicItem.item != null)
				return _runicItem.item.GetRarity();
			return itemRef.rarity;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// The owned item wins over the reference; null with neither.
	/// </summary>
	public ItemProperties itemProperties
	{
		get
		{
			if (_runicItem != null)
				return _runicItem.itemProperties;
			if (_item != null)
				return new ItemProperties(_item, _coreContext);
			if (_itemRef != null)
				return new ItemProperties(_itemRef);
			return null;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// List element currently showing this entry.
	/// </summary>
	public ItemStoreElement uiElement;
	//---------------------------------------------------------------------
	public FlagsWrapper<State> state { get { return _state; } }
	//---------------------------------------------------------------------
	#endregion

	#region Private methods
	//---------------------------------------------------------------------
	private void UpdateState()
	{
		bool runic = _runicItem != null;
		_state.Set(State.EMPTY, itemRef == null);
		_state.Set(State.INSHOP, _shopItem != null);
		_state.Set(State.OWNED, _item != null);
		_state.Set(State.BOX, _box != null);
		_state.Set(State.RUNIC, runic);
	}
	//---------------------------------------------------------------------
	#endregion
}

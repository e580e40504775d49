/*
 * Wraps a runic item's owned instance, its reference and its shop entry, and keeps a set of state
 * flags in step with them. The constructor and each setter recompute every flag from which of the
 * three values are non-null.
 */
using System;

public class MetaRunicItem
{
	#region State class
	/// <summary>
	/// The flags combine; for example, an owned item that is also on sale has both OWNED and INSHOP
	/// set.
	/// </summary>
	[Flags]
	public enum State
	{
		EMPTY = 0x1,
		INSHOP = 0x2,
		OWNED = 0x4,
	}
	#endregion

	#region Profile structure
	 
	public struct Profile
	{
		public RunicItem runicItem;
		public RunicRef runicItemRef;
		public RunicItemShopItem shopItem;
	}
	#endregion

	#region Private Properties
	 
	private CoreContext _coreContext;
	 
	private RunicItem _item;
	 
	private RunicRef _reference;
	 
	private RunicItemShopItem _shopItem;
	 
	private FlagsWrapper<State> _state = new FlagsWrapper<State>();
	#endregion

	#region Public interface
	//---------------------------------------------------------------------
	public MetaRunicItem (Profile profile, CoreContext coreContext)
	{
		_coreContext = coreContext;

		_item = profile.runicItem;
		_reference = profile.runicItemRef;
		_shopItem = profile.shopItem;
		UpdateState(_coreContext);
	}
	//---------------------------------------------------------------------
	public CoreContext coreContext { get { return _coreContext; } }
	//---------------------------------------------------------------------
	public RunicItem item
	{
		get { return _item; }
		set
		{
			_item = value;
			UpdateState(_coreContext);
		}
	}
	//---------------------------------------------------------------------
	public RunicRef reference
	{
		get { return _reference; }
		set
		{
			_reference = value;
			UpdateState(_coreContext);
		}
	}
	//---------------------------------------------------------------------
	public RunicItemShopItem shopItem
	{
		get { return _shopItem; }
		set
		{
			_shopItem = value;
			UpdateState(_coreContext);
		}
	}
    //---------------------------------------------------------------------
    public ItemProperties itemProperties
    {
        // Prefers the owned instance over the reference and yields null when neither exists; the
        // setter ignores its value.
        get
        {
            if(_item != null)
                return new ItemProperties(_item, _coreContext);
            if(reference != null)
                return new ItemProperties(reference, _coreContext);
            return null;
        }
        set
        {
        }
    }
	//---------------------------------------------------------------------
	public FlagsWrapper<State> state { get { return _state; } }
	//---------------------------------------------------------------------
	#endregion

	#region Private methods
	//---------------------------------------------------------------------
	private void UpdateState(CoreContext core)
	{
		// EMPTY means there is no reference, INSHOP means there is a shop entry, and OWNED means
		// there is an owned instance.
		_state.Set(State.EMPTY, _reference == null);
		_state.Set(State.INSHOP, _shopItem != null);
		_state.Set(State.OWNED, _item != null);
	}
	//---------------------------------------------------------------------
	#endregion

	public bool maximumReached
	{
		// True only for an owned item at the highest rarity index whose upgrade has reached that
		// rarity's evolution threshold; with five rarities, rarity 4 is needed.
		get
		{
			if (state.Has(MetaRunicItem.State.OWNED))
			{
				return (item.rarity >= Reference.cache.rarityRefs.Count - 1 &&
					item.upgrade >= Reference.cache.rarityRefs[(int)item.rarity].runicItemUpgradeForEvolution);
			}
			return false;
		}
	}
}

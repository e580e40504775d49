/*
 * Keeps three state flags in step with a box's reference, owned entity and store offer. The
 * constructor and each setter store their value and then call UpdateState, which recomputes the
 * flags from null checks.
 */
using System;

/// <summary>
/// A box as the item lists and box dialogs see it: its reference, the owned box entity and the
/// store offer, any of which may be missing.
/// </summary>
public class MetaBox
{
	#region State class
	/// <summary>
	/// Several flags can be set at once: a box with an offer but no reference has EMPTY and INSHOP,
	/// which is 0x5.
	/// </summary>
	[Flags]
	public enum State
	{
		EMPTY = 0x1,
		INIT = 0x2,
		INSHOP = 0x4,
	}
	#endregion

	#region Profile structure
	public struct Profile
	{
		public BoxRef boxRef;
		public Box box;
		public BoxShopItem boxShopItem;
	}
	#endregion

	#region Private Properties
	private BoxRef _boxRef;
	private Box _box;
	private BoxShopItem _boxShopItem;
	/// <summary>
	/// The state property hands out this same instance, which each update changes in place.
	/// </summary>
	private FlagsWrapper<State> _state = new FlagsWrapper<State>();
	#endregion

	#region Public interface
	//---------------------------------------------------------------------
	public MetaBox(Profile profile)
	{
		_boxRef = profile.boxRef;
		_box = profile.box;
		_boxShopItem = profile.boxShopItem;
		// Without this call, the flags would stay clear until a setter ran.
		UpdateState();
	}
	//---------------------------------------------------------------------
	public BoxRef boxRef
	{
		get { return _boxRef; }
		set
		{
			_boxRef = value;
			UpdateState();
		}
	}
	//---------------------------------------------------------------------
	public Box box
	{
		get { return _box; }
		set
		{
			_box = value;
			UpdateState();
		}
	}
	//---------------------------------------------------------------------
	public BoxShopItem boxShopItem
	{
		get { return _boxShopItem; }
		set
		{
			_boxShopItem = value;
			UpdateState();
		}
	}
	//---------------------------------------------------------------------
	public FlagsWrapper<State> state { get { return _state; } }
	//---------------------------------------------------------------------
	#endregion

	#region Private methods
	//---------------------------------------------------------------------
	private void UpdateState()
	{
		// Every flag is set or cleared on each call, so setting box back to null clears INIT.
		_state.Set(State.EMPTY, _boxRef == null);
		_state.Set(State.INIT, _box != null);
		_state.Set(State.INSHOP, _boxShopItem != null);
	}
	//---------------------------------------------------------------------
	#endregion
}

/*
 * Manages a fuse panel: a grid of item slots whose combined XP goes to one target runic item, with
 * a progress bar, a rune price and a fuse button. Init builds the slot views and wires their
 * events, and must run before SetItem, which picks the target, and before AddItem, which fills
 * slots. Slots are kept packed from index 0, so _itemsQuantity is both the count and the next free
 * slot; a removal compacts them through RearrangeAtiems. Each change in the slots ends in
 * UpdateProgress, which recomputes the price from the summed XP of every filled slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemsToFuse : MonoBehaviour
{
	public int itemsInTopLine;
	public int itemsInBottomLine;
	public float itemsSellsScale = 1.0f;

	public UISpritesAlligner topItemsAlligner;
	public UISpritesAlligner bottomItemsAlligner;
	public List<UIAnimationCurves> fadeAnimations = new List<UIAnimationCurves>();

	public ButtonProcessor fuseButton;
	public ButtonProcessor CHEAT_AddRunesButton;
	public GameObject fuseOverlay;
	public SpriteText fusePrice;
	public SpriteText evolveLabel;
	public FuseProgressBar progressBar;

	//UI representation stuff
	List<ItemToFuseView> _itemsViews = new List<ItemToFuseView>();

	//Internal class properties

	int _itemsQuantity;
	MetaRunicItem _item;
	CoreContext _coreContext;
	RunicItem.UpgradeResult _currentUpgradeResult;
	/// <summary>
	/// Evolve state seen by the previous SetItem call; a change in it plays the fade animation
	/// instead of snapping to the end state.
	/// </summary>
	bool currentEvolveState;
	bool firstSet = true;

	/// <summary>
	/// Plays every given animation at once, forward from time 0 or backward from time 1, and
	/// finishes when each one has reported OnFinish.
	/// </summary>
	public class UIFadeAction : GameAction
	{
		List<UIAnimationCurves> _animations;
		int _animationsFinished;
		bool _forward = true;
		//---------------------------------------------------------------------
		public UIFadeAction (List<UIAnimationCurves> animationsList, bool forward)
		{
			// Copies the list so that later changes to the caller's list don't change the count
			// Handle_AnimationFinished waits for.
			_animations = new List<UIAnimationCurves>(animationsList);
			_forward = forward;
		}
		//---------------------------------------------------------------------
		public override void Start ()
		{
			base.Start();
			_animationsFinished = 0;
			foreach (var a in _animations)
			{
				a.SetRelativeTime(_forward ? 0 : 1);
				a.Play(_forward ? 1 : -1);
				a.OnFinish += Handle_AnimationFinished;
			}
		}
		//---------------------------------------------------------------------
		private void Handle_AnimationFinished()
		{
			_animationsFinished++;
			if (_animationsFinished >= _animations.Count)
			{
				this.Finish();
			}
		}
		//---------------------------------------------------------------------
		protected override void Release ()
		{
			base.Release();
			foreach (var a in _animations)
			{
				// Unhooks the handler so the shared curve objects don't call a released action the
				// next time they finish.
				a.OnFinish -= Handle_AnimationFinished;
			}
			_animations.Clear();
		}
	}
	//---------------------------------------------------------------------
	public event Action<MetaItem, RunicItem.UpgradeResult> OnItemRemoveFromFuse;
	public event Action<MetaRunicItem> OnFuseButtonPressed;
	//---------------------------------------------------------------------
	public void Init (CoreContext coreContext)
	{
		_coreContext = coreContext;

		Vector3 itemScale = new Vector3(itemsSellsScale, itemsSellsScale, 1.0f);

		for (int i = 0; i < itemsInTopLine; i ++ )
		{
			GameObject itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemToFuseView");
			itemView.transform.localScale = itemScale;
			topItemsAlligner.AddObject(itemView);

			_itemsViews.Add(itemView.GetComponent<ItemToFuseView>());
		}

		for (int i = 0; i < itemsInBottomLine; i ++ )
		{
			GameObject itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemToFuseView");
			bottomItemsAlligner.AddObject(itemView);
			itemView.transform.localScale = itemScale;

			_itemsViews.Add(itemView.GetComponent<ItemToFuseView>());
		}


		foreach (var view in _itemsViews)
		{
			// Every slot starts empty before the close handler is attached.
			view.SetItem(null);
			view.OnCloseButtonPressed += Handle_ItemRemoveTaped;
		}

		fuseButton.OnButtonPressed += Handle_FuseButtonTaped;

		foreach (var c in fadeAnimations)
		{
			c.CollectElements();
		}
	}
	//---------------------------------------------------------------------
	public void SetItem (MetaRunicItem metaRunic)
	{
		bool evolveState = metaRunic.item.ReadyToEvolve();
		// Here forward true means snapping the fade animations to their end state, and false means
		// playing a fade. The first call and any call with an unchanged evolve state snap; a
		// changed state animates, toward the evolve look when evolveState is true and back out of
		// it otherwise.
		bool forward = false;
		if (firstSet)
		{
			firstSet = false;
			forward = true;
			currentEvolveState = evolveState;
		}
		if (currentEvolveState == evolveState)
		{
			forward = true;
		}
		else
		{
			currentEvolveState = evolveState;
		}
		_item = metaRunic;


		if(metaRunic.maximumReached)
		{
			evolveLabel.Text = "Maximum item upgrade!";
		}
		else if (evolveState)
		{
			evolveLabel.Text = "Max item level reached! Buy next to upgrade!";
		}

		// In the evolve state the overlay is shown and every slot is darkened.
		UnityUtils.SetVisible(fuseOverlay, evolveState);
		foreach (var view in _itemsViews)
		{
			view.dark = evolveState;
		}

		progressBar.SetItem(_item.item, _item.coreContext);
		UpdateProgress();

		if (forward)
		{
			foreach (var a in fadeAnimations)
			{
				a.direction = 1;
				a.SetRelativeTime(evolveState ? 1 : 0);
			}
		}
		else
		{
			var fadeAction = new UIFadeAction(fadeAnimations, evolveState);
			fadeAction.Start();
		}
	}
	//---------------------------------------------------------------------
	public RunicItem.UpgradeResult AddItem (MetaItem metaItem)
	{
		// Returns null when all slots are full; with 4 top and 3 bottom slots, that is once seven
		// items are in.
		if (_itemsQuantity >= itemsInTopLine + itemsInBottomLine) return null;

		_itemsViews[_itemsQuantity].SetItem(metaItem);
		_itemsViews[_itemsQuantity].Flash();

		_itemsQuantity ++;

		UpdateProgress();

		// After the increment, a count of 1 means this is the first item, so the bar is reset to
		// the target before XP is added.
		if (_itemsQuantity <= 1)
		{
			progressBar.SetItem(_item.item, _item.coreContext);
		}
		return progressBar.AddXp(ItemStateCalculator.GetItemXp(metaItem.item));
	}
	//---------------------------------------------------------------------
	public void Clear ()
	{
		foreach (var view in _itemsViews)
		{
			if (view.item != null && view.item.item != null)
			{
				// Clears each item's in-fuse flag before its slot is emptied.
				view.item.item.SetInFuse(false);
			}
			view.SetItem(null);
		}
		_itemsQuantity = 0;

		UpdateProgress();
	}
	//---------------------------------------------------------------------
	public List<MetaItem> GetItemsInFuse()
	{
		List<MetaItem> result = new List<MetaItem>();
		foreach (var view in _itemsViews)
		{
			if (view.item != null)
			{
				result.Add(view.item);
			}
		}
		return result;
	}
	#region item views pressed processing

	//---------------------------------------------------------------------
	private void Handle_FuseButtonTaped ()
	{
		// Passes the current target to listeners; the panel itself does not fuse.
		LangUtils.InvokeEvent(OnFuseButtonPressed, _item);
	}
	//---------------------------------------------------------------------
	private void Handle_ItemRemoveTaped (ItemToFuseView itemView)
	{
		// Takes the removed item's XP off the bar, reports the item with the resulting upgrade
		// state, and then empties and compacts the slots.
		RunicItem.UpgradeResult res = progressBar.RemoveXp(ItemStateCalculator.GetItemXp(itemView.item.item));

		LangUtils.InvokeEvent<MetaItem, RunicItem.UpgradeResult>(OnItemRemoveFromFuse, itemView.item, res);
		itemView.SetItem(null);
		RearrangeAtiems();
		UpdateProgress();
	}
	//---------------------------------------------------------------------
	private void RearrangeAtiems()
	{
		// Collects the filled slots in order and refills them from index 0; for example, [A,
		// empty, C] becomes [A, C, empty] with a count of 2.
		List<MetaItem> fuseItemsRef = new List<MetaItem>();
		foreach (var items in _itemsViews)
		{
			if (items.item != null)
			{
				fuseItemsRef.Add(items.item);
				items.SetItem(null);
			}
		}

		for (int i = 0; i < fuseItemsRef.Count; i++)
		{
			_itemsViews[i].SetItem(fuseItemsRef[i]);
		}

		_itemsQuantity = fuseItemsRef.Count;
	}
	#endregion
	
	//---------------------------------------------------------------------
	private void UpdateProgress ()
	{
		// Nothing is shown until SetItem has chosen a target.
		if (_item == null)
		{
			return;
		}
		RunicItem runic = new RunicItem(_item.item);
		int xp = 0;
		// Sums XP over all filled slots instead of tracking it step by step, so the total stays
		// right after removals and compaction.
		foreach (var data in _itemsViews)
		{
			if (data.item != null)
			{
				xp += ItemStateCalculator.GetItemXp(data.item.item);
			}
		}
		RunicItem.UpgradeResult res = runic.GetUpgradeResult(_coreContext, xp);
		runic.ApplyUpgradeResult(res, _coreContext);




		// The rune price rounds up: 150 XP at a coefficient of 0.11 gives 16.5, which is shown as
		// 17.
		float rawPrice = xp * _coreContext.app.uiCtx.GetConfigItem().xpToRunesCoeficient;
		int newPrice = (int)Mathf.CeilToInt(rawPrice);
		int playerMoney = _coreContext.player.GetCurrency(AcquisitionReference.ID.RUNE);
		// Shows the player's runes over the price, red when the player has fewer runes than the
		// price and green otherwise.
		fusePrice.Text = string.Format(
			"{0}{1}[#]/{2}",
			(playerMoney < newPrice) ? "RGBA(1,0,0,1)" : "RGBA(0,1,0,1)",
			playerMoney,
			newPrice); ;
		UnityUtils.Scale(fusePrice);

		// The fuse button is enabled only while at least one slot is filled.
		fuseButton.buttonEnebled = (_itemsQuantity > 0);
	}
}

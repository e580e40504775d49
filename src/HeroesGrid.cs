/*
 * Builds a two-row, horizontally scrolled grid of heroes and polls hero training every frame.
 * UpdateContent makes one HeroesGridItem per reference hero that is visible in the first shop
 * group or owned, and forwards each item's GUI events through this grid's events. It then splits
 * the items into two balanced rows for FillGridContentUsingNormalizedRows, which rebuilds the
 * scroll list as columns. Update refreshes time-dependent item state, opens a level-up dialog when
 * a hero's training completes, and requests the party level-up dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroesGrid : MonoBehaviour
{
	private CoreContext _coreContext;

	private IShopConfigProvider _shopConfigProvider;

	public UIScrollList Grid;

	private GameObject _itemsCache;

	private HeroesGridItem _emptyGridCell;

	/// <summary>
	/// Set while a hero level-up dialog opened here is showing, so only one is opened at a time. It
	/// is cleared when that dialog closes.
	/// </summary>
	private bool _trainCompleteActive;

	public event Action<HeroesGridItem> OnHeroAssignAttempt;

	public event Action<HeroesGridItem> OnHeroDismissAttempt;

	public event Action<HeroesGridItem> OnHeroHireAttempt;

	public event Action<HeroesGridItem> OnHeroInfoAttempt;

	public event Action<HeroesGridItem> OnHeroTrainAttempt;

	public event Action<HeroesGridItem> OnHeroTrainSpeedUpAttempt;

	public event Action<HeroesGridItem> OnHeroTrainFinished;

	public event Action<HeroesGridItem> OnHeroLevelUpCollect;

	public event Action<HeroesGridItem> OnHeroNonContextClick;

	public event Action<HeroesGridItem> OnHeroSpendPointsAttempt;

	public event Action<HeroesGridItem> OnHeroAddBonusSkillPoint;

	public List<HeroesGridItem> Items { get; private set; }

	/// <summary>
	/// _ItemsCache holds item GUIs while the scroll list is cleared and rebuilt.
	/// </summary>
	private void Awake()
	{
		Items = new List<HeroesGridItem>();
		_itemsCache = new GameObject("_ItemsCache");
		_itemsCache.transform.parent = base.transform;
	}

	public void UpdateContent(CoreContext ctx, IShopConfigProvider shopConfigProvider)
	{
		_coreContext = ctx;
		_shopConfigProvider = shopConfigProvider;
		List<ClassHeroRef> heroRefs = Reference.GetList<ClassHeroRef>();
		foreach (ClassHeroRef heroRef in heroRefs)
		{
			HeroShopItem heroShopItem;
			// A hero gets an item if the shop shows it or the player owns it. HeroRef2Item blocks
			// duplicates, so repeated calls only add new heroes and never remove items.
			if (HeroAvaiableInStore(heroRef, out heroShopItem) || ctx.heroes.Get().Exists((Hero i) => i.refId == heroRef.id))
			{
				if (HeroRef2Item(heroRef) == null)
				{
					HeroesGridItem heroesGridItem = new HeroesGridItem(new HeroesGridItem.Profile
					{
						grid = Grid,
						ctx = ctx,
						heroRef = heroRef,
						parent = base.transform,
						shopConfigProvider = shopConfigProvider,
						heroShopItem = heroShopItem
					});
					// These lines add the grid's current subscriber lists, not the events
					// themselves. Handlers must therefore subscribe to the grid before an item is
					// created to receive that item's events.
					heroesGridItem.gui.OnHeroAssignAttempt += this.OnHeroAssignAttempt;
					heroesGridItem.gui.OnHeroDismissAttempt += this.OnHeroDismissAttempt;
					heroesGridItem.gui.OnHeroHireAttempt += this.OnHeroHireAttempt;
					heroesGridItem.gui.OnHeroTrainAttempt += this.OnHeroTrainAttempt;
					heroesGridItem.gui.OnHeroTrainSpeedUpAttempt += this.OnHeroTrainSpeedUpAttempt;
					heroesGridItem.gui.OnHeroSpendPointsClick += this.OnHeroSpendPointsAttempt;
					heroesGridItem.gui.OnHeroNonContextPortraitClick += this.OnHeroNonContextClick;
					heroesGridItem.gui.OnHeroInfoAttempt += this.OnHeroInfoAttempt;
					Items.Add(heroesGridItem);
				}
			}
		}
		using (List<HeroesGridItem>.Enumerator enumerator = Items.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.UpdateState();
			}
		}
		// Unowned items fill rows[0] and owned items fill rows[1], each ordered by the absolute
		// value of shopIndex.
		List<HeroesGridItem> notOwned = Items.FindAll((HeroesGridItem i) => !i.state.Has(HeroesGridItem.State.OWNED_BY_PLAYER)).ToList();
		notOwned.Sort((HeroesGridItem i, HeroesGridItem j) => Math.Sign(Math.Abs(i.shopIndex) - Math.Abs(j.shopIndex)));
		List<HeroesGridItem> owned = Items.FindAll((HeroesGridItem i) => i.state.Has(HeroesGridItem.State.OWNED_BY_PLAYER)).ToList();
		owned.Sort((HeroesGridItem i, HeroesGridItem j) => Math.Sign(Math.Abs(i.shopIndex) - Math.Abs(j.shopIndex)));
		List<HeroesGridItem>[] rows = new List<HeroesGridItem>[2]
		{
			new List<HeroesGridItem>(),
			new List<HeroesGridItem>()
		};
		LangUtils.AddCollection(rows[0], notOwned);
		LangUtils.AddCollection(rows[1], owned);
		// Half the size difference moves from the end of the longer row to the end of the shorter
		// one, leaving a gap of at most one. For example, 7 and 2 move 2 items, giving 5 and 4.
		if (Math.Abs(rows[0].Count - rows[1].Count) > 1)
		{
			int moveCount = Mathf.Abs(rows[0].Count - rows[1].Count) / 2;
			int longerRow = (rows[0].Count > rows[1].Count) ? 0 : 1;
			int shorterRow = 1 - longerRow;
			LangUtils.AddCollection(rows[shorterRow], rows[longerRow].GetRange(rows[longerRow].Count - moveCount, moveCount));
			rows[longerRow].RemoveRange(rows[longerRow].Count - moveCount, moveCount);
		}
		// rows[0] must not be shorter, because it sets the column count. For example, 3 and 4
		// become 4 and 3.
		if (rows[0].Count < rows[1].Count)
		{
			rows[0].Add(rows[1][rows[1].Count - 1]);
			rows[1].RemoveAt(rows[1].Count - 1);
		}
		FillGridContentUsingNormalizedRows(rows);
	}

	private bool HeroAvaiableInStore(ClassHeroRef heroRef, out HeroShopItem heroShopItem)
	{
		heroShopItem = null;
		// Only the first shop group is searched, by matching ids. A found hero counts as available
		// unless its visibility is HIDE.
		ShopConfigGroup shopConfigGroup = _shopConfigProvider.shopConfig.groups[0];
		foreach (ShopConfigGroup.Reference itemRef in shopConfigGroup.itemRefs)
		{
			HeroShopItem candidate = itemRef.item as HeroShopItem;
			if (candidate.id == heroRef.id)
			{
				heroShopItem = candidate;
				break;
			}
		}
		return (heroShopItem != null && heroShopItem.visibility != HeroShopItem.Visibility.HIDE) ? true : false;
	}

	private void FillGridContentUsingNormalizedRows(List<HeroesGridItem>[] rows)
	{
		// GUIs are reparented away from the list before ClearList(true), so they are not destroyed
		// along with the old column containers and can be reused.
		foreach (HeroesGridItem item in Items)
		{
			item.gui.transform.parent = _itemsCache.transform;
		}
		if (_emptyGridCell != null)
		{
			_emptyGridCell.gui.transform.parent = _itemsCache.transform;
		}
		Grid.ClearList(true);
		int count = rows[0].Count;
		for (int i = 0; i < count; i++)
		{
			UIListItemContainer columnContainer = new GameObject("columnContainer").AddComponent<UIListItemContainer>();
			columnContainer.gameObject.layer = UIContext.UI_LAYER_ID;
			HeroesGridColumn heroesGridColumn = new GameObject("column").AddComponent<HeroesGridColumn>();
			heroesGridColumn.gameObject.layer = UIContext.UI_LAYER_ID;
			heroesGridColumn.transform.parent = columnContainer.transform;
			heroesGridColumn.transform.localPosition = Vector3.zero;
			// Because the rows differ by at most one, only the last column can lack a rows[1]
			// item. That slot gets the single shared empty cell. columnIndexInScrollist feeds
			// ScrollToSpecifiedHero.
			if (i < rows[1].Count)
			{
				heroesGridColumn.AddItem(rows[1][i].gui);
				rows[1][i].columnIndexInScrollist = i;
			}
			else
			{
				if (_emptyGridCell == null)
				{
					_emptyGridCell = new HeroesGridItem(new HeroesGridItem.Profile
					{
						grid = Grid,
						ctx = _coreContext,
						parent = base.transform,
						shopConfigProvider = _shopConfigProvider
					});
				}
				heroesGridColumn.AddItem(_emptyGridCell.gui);
			}
			heroesGridColumn.AddItem(rows[0][i].gui);
			rows[0][i].columnIndexInScrollist = i;
			columnContainer.ScanChildren();
			Grid.InsertItem(columnContainer, i);
		}
		Grid.RepositionItems();
		float contentWidth = RewardItemsScrollList.TotalScrollListWidth(Grid);
		// The viewable width never exceeds the screen width, and it shrinks to the content when
		// the grid is narrower.
		Grid.viewableArea.x = Mathf.Min(UIScreen.GetEZWidth(), contentWidth);
		// The camera update is deferred two frames after repositioning.
		new ActionSequence(new ActionWait1Frame(), new ActionWait1Frame(), new ActionCall(delegate
		{
			Grid.UpdateCamera();
		})).Start();
	}

	public HeroesGridItem HeroRef2Item(ClassHeroRef hero)
	{
		return Items.FirstOrDefault((HeroesGridItem i) => i.heroRef == hero);
	}

	public void HightlightAllSlackingHeroes()
	{
		foreach (HeroesGridItem item in Items)
		{
			if (item.state.Has(HeroesGridItem.State.OWNED_BY_PLAYER) && !item.state.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY))
			{
				item.gui.Flash();
			}
		}
	}

	public void HightlightSpecifiedHero(Hero heroInSlot)
	{
		// First throws InvalidOperationException when no item holds this hero, whereas FindItem
		// returns null.
		Items.First((HeroesGridItem i) => i.hero == heroInSlot).gui.Flash();
	}

	public void ScrollToSpecifiedHero(Hero heroInSlot)
	{
		int columnIndexInScrollist = Items.First((HeroesGridItem i) => i.hero == heroInSlot).columnIndexInScrollist;
		Grid.ScrollToItem(columnIndexInScrollist, 0.75f);
	}

	public HeroesGridItem FindItem(Hero hero)
	{
		return Items.FirstOrDefault((HeroesGridItem i) => i.hero == hero);
	}

	public void Update()
	{
		if (_coreContext.app.loadingNow)
		{
			return;
		}
		foreach (HeroesGridItem item in Items)
		{
			item.UpdateTimeDependenceState();
			CheckHeroTrainingComplete(item);
		}
		CheckPartyLevelUp();
	}

	private void CheckHeroTrainingComplete(HeroesGridItem item)
	{
		// A dialog opens only if none is active, the item has a hero, the dialog queue is empty
		// and timeScale is not 0.
		if (!_trainCompleteActive && item.hero != null)
		{
			if (!_coreContext.app.dialogsQueue.IsEmpty() || Time.timeScale == 0f)
			{
				return;
			}
			if (item.trainingStateCalculator.GetState() == HeroTrainingState.State.TRAINING_COMPLETE)
			{
				HeroLevelUpDialog heroLevelUpDialog = HeroLevelUpDialog.ShowDialog(_coreContext.app, item.hero);
				_trainCompleteActive = true;
				LangUtils.InvokeEvent(this.OnHeroTrainFinished, item);
				// Both buttons raise OnHeroLevelUpCollect. Closing the dialog clears the flag so
				// the next completed hero can get its dialog, and it checks for a party level-up
				// at once.
				heroLevelUpDialog.OnAddPointButtonTap += delegate
				{
					LangUtils.InvokeEvent(this.OnHeroLevelUpCollect, item);
				};
				heroLevelUpDialog.OnCollectButtonTap += delegate
				{
					LangUtils.InvokeEvent(this.OnHeroLevelUpCollect, item);
				};
				heroLevelUpDialog.OnDialogClosed += delegate
				{
					_trainCompleteActive = false;
					CheckPartyLevelUp();
				};
			}
		}
	}

	private void CheckPartyLevelUp()
	{
		// This also runs on every Update while the queue is empty and time is not stopped, so
		// ShowDialog is called repeatedly.
		if (_coreContext.app.dialogsQueue.IsEmpty() && !(Time.timeScale == 0f))
		{
			PartyLevelUpDialog.ShowDialog(_coreContext.app);
		}
	}
}

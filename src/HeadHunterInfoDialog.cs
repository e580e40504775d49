/*
 * Previews up to four possible rewards of the current event tier. Initialize shows a modal overlay
 * and draws reward refs through RandomUtils.GetUniqueElement with rewardBag, once per possible
 * reward. It drops hero packs the player already owns, shows the first four kept items as tappable
 * views and previews the first one. The overlay hides when the start animation finishes and shows
 * again while closing, and CloseDialog defers base.CloseDialog to the animation's end.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class HeadHunterInfoDialog : AbstractClosableButtonsDialog
{
	public UISpritesAlligner itemsAlligner;

	public UIAnimationCurves startAnimation;

	public GameObject modalOverlay;

    protected override string GetPrefabName()
	{
		return "HeadHunterInfoDialog";
	}

	public ReferencePlate previewReferencePlate;
	private ReferenceView _currentItemView;
	
	/// <summary>
	/// A cap on the views shown: with fewer kept items all of them show, so owned hero packs can
	/// shrink the list below four.
	/// </summary>
	private static int SPECIAL_ITEMS_AMOUNT = 4;

	public static HeadHunterInfoDialog ShowDialog(App app, GameEvent currentEvent)
	{
		var dlg = AbstractDialog.ShowDialog(app, "HeadHunterInfoDialog") as HeadHunterInfoDialog;
		dlg.Initialize(currentEvent);
		
		return dlg;
	}

	private void Initialize(GameEvent currentEvent)
	{
		modalOverlay.SetVisible(true);

		var allItems = EventRef.GetPossibleRewards(currentEvent.eventRef, currentEvent.GetSpecific().tierStartedWith).ToArray();

		var shopItems = new List<RewardRef>();
		var rewardBag = new List<RewardRef>();

		// Runs once per possible reward, and skipped hero packs are not replaced, so shopItems can
		// be shorter than allItems.
		for (var i = 0; i < allItems.Length; i++)
		{
			var shopItem = RandomUtils.GetUniqueElement(rewardBag, allItems);
			if (shopItem.type == RewardRef.RewardType.HERO_PACK && _app.coreCtx.IsThereHero(shopItem.rewardId))
				continue;

			shopItems.Add(shopItem);
		}

		for (var i = 0; i < shopItems.Count && i < SPECIAL_ITEMS_AMOUNT; i++)
		{	
			var item = shopItems[i];
			var itemView = ReferenceView.Create(item);
			itemView.OnItemPressed += Handle_PreviewItemTaped;
			itemsAlligner.AddObject(itemView.gameObject);

			// The first shown view is selected and previewed. With no items, nothing is previewed
			// and _currentItemView stays null.
			if (_currentItemView == null)
			{
				_currentItemView = itemView;
				itemView.selected = true;
				previewReferencePlate.SetReference(item);
			}
		}
		
		startAnimation.CollectElements();
		startAnimation.Play();
	
		startAnimation.OnFinish += () =>
		{
			modalOverlay.SetVisible(false);
		}; 
	}
	
	private void Handle_PreviewItemTaped(ReferenceView itemView)
	{
		// A view can only be tapped after the first was selected, so a previous selection exists
		// here.
		_currentItemView.selected = false;
		_currentItemView = itemView;
		_currentItemView.selected = true;
		previewReferencePlate.SetReference(itemView.reference);
	}

	public override void CloseDialog()
	{
		modalOverlay.SetVisible(true);
		startAnimation.Play(-1); 
		startAnimation.OnFinish += base.CloseDialog;
	}
}

/*
 * Lists an event store's items that are bought with event currency, previews the selected item and
 * grants it on claim. Initialize stores the store and currency refs, builds one view per listed
 * item and selects the first one. Taps move the selection, held in _currentReferenceView, and
 * refresh the preview. Claiming checks every price currency, grants the reward by its type,
 * deducts the prices, requests a save and then opens either a box result dialog or a plain reward
 * dialog. Closing plays startAnimation with -1 and closes the dialog when it finishes.
 */
using System.Collections.Generic;
using Zenmetor.CoreComponentsLib;
using Zenmetor.Localization;
using UnityEngine;
using static PlayerData;

public class EventShopDialog : AbstractClosableButtonsDialog
{
	public PackedSprite youHaveCurrencyIcon;
	public SpriteText youHaveCurrencyAmount;

	public UISpritesAlligner topItemsAlligner;
	public UISpritesAlligner bottomItemsAlligner;
	
	public UIAnimationCurves startAnimation;

	public ReferencePlate selectedPreviewPlate;
	public SpriteText selectedPriceText;
	public PackedSprite selectedCurrencyIcon;
	public ButtonProcessor selectedItemClaimButton;

	public ButtonProcessor CHEAT_AddCurrencyButton;

	protected override string GetPrefabName()
	{
		return "EventShopDialog";
	}

	/// <summary>
	/// The selected item view. It stays null until Initialize selects the first shown item, and the
	/// claim handler reads the item from its reference.
	/// </summary>
	private ReferenceView _currentReferenceView;
	private EventCurrencyRef _eventCurrency;
	private EventStoreRef _eventStoreRef;

	public static EventShopDialog ShowDialog(App app, EventStoreRef eventStoreRef, EventCurrencyRef eventCurrency)
	{
		EventShopDialog dlg = AbstractDialog.ShowDialog(app, "EventShopDialog") as EventShopDialog;
		dlg.Initialize(eventStoreRef, eventCurrency);

		return dlg;
	}

	private void Initialize(EventStoreRef eventStoreRef, EventCurrencyRef eventCurrency)
	{
		_eventStoreRef = eventStoreRef;
		_eventCurrency = eventCurrency;

		selectedCurrencyIcon.PlayAnim(_eventCurrency.texture);
		youHaveCurrencyIcon.PlayAnim(_eventCurrency.texture);

		selectedItemClaimButton.OnButtonPressed += Handle_ClaimButtonTapped;
		// The balance label shows only the dialog's own event currency; the claim handler
		// refreshes it after deducting prices.
		youHaveCurrencyAmount.Text = _app.coreCtx.player.GetCurrency(_eventCurrency.id).ToString();

		UISpritesAlligner currentAlligner = topItemsAlligner;
		foreach (EventRewardRef eventRewardRef in eventStoreRef.GetItems())
		{
			// save money if player already has this hero
			if (eventRewardRef.type == EventRewardRef.Type.HERO && _app.coreCtx.IsThereHero(eventRewardRef.rewardId))
				continue;

			// The row is chosen before each add. The first five shown items go to the top row and
			// every item from the sixth on goes to the bottom row. Owned heroes skipped above
			// don't count, because only added views fill the top row.
			if (topItemsAlligner.sprites.Count >= 5)
				currentAlligner = bottomItemsAlligner;
			
			GameObject eventShopItemPrefab =
				AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "EventShopItemView");
			
			EventShopItemView eventShopItem = eventShopItemPrefab.GetComponent<EventShopItemView>();
			eventShopItem.SetRewardRef(eventRewardRef);
			eventShopItem.GetReferenceView().OnItemPressed += Handle_ItemTaped;
			eventShopItem.GetReferenceView().selected = false;
			currentAlligner.AddObject(eventShopItemPrefab);

			// Only the first item that passes the hero filter becomes the initial selection and
			// preview. If every item is filtered out, nothing is selected.
			if (_currentReferenceView == null)
			{
				_currentReferenceView = eventShopItem.GetReferenceView();
				_currentReferenceView.selected = true;
				SetPreviewItem(eventRewardRef);
			}
		}

		startAnimation.CollectElements();
		startAnimation.Play();
	}
	public override void CloseDialog()
	{
		// base.CloseDialog is attached to OnFinish, so the views stay up until the -1 play of
		// startAnimation ends.
		startAnimation.Play(-1);
		startAnimation.OnFinish += base.CloseDialog;
	}

	private void Handle_ItemTaped(ReferenceView refView)
	{
		_currentReferenceView.selected = false;
		_currentReferenceView = refView;
		_currentReferenceView.selected = true;

		SetPreviewItem(refView.reference as EventRewardRef);
	}

	private void Handle_ClaimButtonTapped(){
		EventRewardRef itemRef = _currentReferenceView.reference as EventRewardRef;
		// The hero filter ran when the dialog opened. This repeats it at claim time and shows a
		// notice instead of granting a hero the player already has.
		if (itemRef.type == EventRewardRef.Type.HERO && _app.coreCtx.IsThereHero(itemRef.rewardId))
		{
			StandardDialog.ShowOkDialog(_app, Strings.GetString("IDS_VGP_IAP_PLAYER_HAS_HERO_TITLE"),
				Strings.GetString("IDS_VGP_IAP_PLAYER_HAS_HERO_TEXT"));
			return;
		}

		bool claimCouldBePerformed = true;
		// Every price currency must be covered, and the first shortfall stops the check. Example:
		// a price of 30 with a balance of 25 fails because 25 < 30, so the not-enough notice is
		// shown.
		foreach (PlayerData.Currency c in itemRef.eventCurrencies)
		{
			if (_app.coreCtx.player.GetCurrency(c.refId) < c.amount)
			{
				claimCouldBePerformed = false;
				break;
			}
		}

		if(claimCouldBePerformed){
			List<ResultedReward> resultedRewards = new List<ResultedReward>();
			// metaBox stays null except for BOX rewards, and that later decides which result
			// dialog opens.
			MetaBox metaBox = null;
			switch (itemRef.type)
			{
			case EventRewardRef.Type.ITEM:
				_app.coreCtx.AddItemToInventory(itemRef.rewardId, "Box", true);
				break;
			case EventRewardRef.Type.REAGENT:
				_app.coreCtx.AddCurrencyWithAnalytics(itemRef.amount, itemRef.rewardId, GameAnalytics.FAUCET.EventReward, _eventStoreRef.id);
				break;
			case EventRewardRef.Type.MONEY:
				// Rewards with id "hard" go through GWalletHelper; every other money id is added
				// with player.AddMoney.
				if (itemRef.rewardId == "hard")
				{
					GWalletHelper.AddCurrency(itemRef.amount, "CREDIT_IN_GAME_AWARD", "Event Shop Purchase");
				}
				else
				{
					_app.coreCtx.player.AddMoney(itemRef.rewardId, itemRef.amount);
				}
				break;
			case EventRewardRef.Type.BOX:
				metaBox = BoxRef.CombineMetaBox(itemRef.rewardId, _app);
				resultedRewards = metaBox.box.Open(_app.coreCtx);
				break;
			case EventRewardRef.Type.HERO:
				_app.coreCtx.AddHero(Reference.Get<HeroPackRef>(itemRef.rewardId), true);
				break;
			}
			// Prices are deducted only after the reward is granted, as negative amounts. Example:
			// a balance of 40 and a price of 30 leave 10, which the label refresh below then
			// shows.
			foreach (PlayerData.Currency c in itemRef.eventCurrencies)
			{
				_app.coreCtx.player.AddCurrency(-c.amount, c.refId);
			}
			youHaveCurrencyAmount.Text = _app.coreCtx.player.GetCurrency(_eventCurrency.id).ToString();
			_app.saveFlags.Set(SaveManager.SaveType.Core);
			// Only the first price entry's amount is logged.
			GameAnalytics.Log_EVENT_REWARD_CLAIMED(_app.coreCtx, itemRef.id, itemRef.eventCurrencies[0].amount);

			// The inventory counters are refreshed only when the UI context has started and the
			// "Inventory" screen is an InventoryScreen.
			if(_app.uiCtx.started){
				UIScreen screen = _app.uiCtx.GetScreen("Inventory");
				if(screen is InventoryScreen){
					(screen as InventoryScreen).UpdateItemsCounters();
				}
			}

			if (metaBox == null)
			{
				EventRewardDialog.ShowDialog(_app, itemRef);
			}
			else
			{
				RewardDeliveredDialog.ShowDialog(_app, resultedRewards, metaBox, true);
				// The log reads resultedRewards[0], so the box opening needs to return at least
				// one reward.
				GameAnalytics.Log_EVENT_MBOX_SPIN(_app.coreCtx, metaBox.boxRef.id, resultedRewards[0].rewardRef.id);
			}
		}else{
			StandardDialog.ShowOkDialog(_app, Strings.GetString("Not enough medals"), Strings.GetString("Collect more medals to claim this thing"));
		}
	}

	private void SetPreviewItem(EventRewardRef rewardRef)
	{
		selectedPreviewPlate.SetReference(rewardRef);
		// The price shown is the item's currency dictionary entry keyed by this dialog's event
		// currency id.
		selectedPriceText.Text = rewardRef.GetCurrencyDictionary()[_eventCurrency.id].ToString();
	}
}

/*
 * Runs the crafting-table dialog, which shows an item, a preview of its next upgrade level, the
 * reagent currencies that level costs, and a "hard" and a "soft" upgrade button. SetContent builds
 * the views and works out the hard price, which is the base price plus packs of any missing
 * reagents. OnButtonPressed either buys those packs, or rolls the soft success chance, and then
 * calls TryUpgradeItem. TryUpgradeItem spends the reagents, upgrades the item in place and starts
 * a chain of nested GameAction steps. Those steps call SetContent again to show the new level, and
 * all of them read the shared UIAnimationCurves.timeScale, which the skip button raises.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;


// Диалог ремесленного стола (стола крафта).
public class CraftingDialog : AbstractClosableButtonsDialog
{
	/// <summary>
	/// Set after the first tutorial setup, so later SetContent calls for the same dialog do not
	/// start the tutorial hints again.
	/// </summary>
	private bool _tutorialPassed;

	public ButtonProcessor animationSpeedUpButton;
	public GameObject skipLabel;
	/// <summary>
	/// Backing field for animationSpeedUpPossible: it is true only while an upgrade or break
	/// animation can be sped up by tapping.
	/// </summary>
	private bool _animationSpeedUpPossible;

	public SpriteText notEnoghResourceText;

	public Transform oldItemLeftPlaceholder;
	public Transform oldItemMiddlePlaceholder;
	public ItemCraftElement oldItemView;
	public ItemCraftElement newItemView;
	public UISpritesAlligner componentsAlligner;

	public UIProgressBar oldItemUpgradeMeter;
	public UIButton upgradeOverlayButton;
	public PackedSprite upgradeOverlay;

	public SpriteText upgradeResultText;
	public PackedSprite upgradeStar;
	public ItemCraftElement oldItemDrop;

	public GameObject bottom;
	public GameObject maxUpgradeText;
	public GameObject upgradeArrow;

	// Данные улучшения.
	private ItemUpgradeRef _upgradeRef;
	// Недостающие реагенты и число их покупок.
	private Dictionary<ReagentShopItem, int> _currencyNeeded = new Dictionary<ReagentShopItem, int>();
	// Текущий предмет.
	private Item _currentItem;
	/// <summary>
	/// Assigned in ShowDialog before SetContent runs, because SetContent reads the reagent shop
	/// group from its shopConfig.
	/// </summary>
	UIContext _uiContext;


	protected override string GetPrefabName() { return "CraftingDialog"; }

	
	/// <summary>
	/// Every assignment also shows or hides the skip label and resets the shared animation time
	/// scale to 1, so any speed-up ends whenever an animation sequence changes this flag.
	/// </summary>
	private bool animationSpeedUpPossible
	{
		get
		{
			return _animationSpeedUpPossible;
		}
		set
		{
			_animationSpeedUpPossible = value;
			UnityUtils.SetVisible(skipLabel, value);
			UIAnimationCurves.timeScale = 1.0f;
		}
	}
	

	// Открыть диалог стола крафта.
	public static CraftingDialog ShowDialog(App app, Item itemToUpgrade)
	{
		// The base ShowDialog creates the dialog from the prefab name, and the cast gives access
		// to this class's fields.
		var dialog = ShowDialog(app, "CraftingDialog") as CraftingDialog;
		// Must come before SetContent, which needs the UI context to find reagent shop items.
		dialog._uiContext = app.uiCtx;
		dialog.SetContent(itemToUpgrade, app.coreCtx, true);
		UnityUtils.SetVisible(dialog.upgradeOverlayButton.gameObject, false);
		UnityUtils.SetVisible(dialog.upgradeResultText.gameObject, false);
		UnityUtils.SetVisible(dialog.upgradeStar.gameObject, false);
		UnityUtils.SetVisible(dialog.oldItemDrop.gameObject, false);

		// Stored after SetContent; the button and purchase handlers read its rarity and upgrade
		// level for prices and analytics.
		dialog._currentItem = itemToUpgrade;
		return dialog;
	}


	public void SetContent(Item itemToUpgrade, CoreContext core, bool currencies)
	{
		// Hooks the skip button to the speed-up handler; the handler only acts while
		// animationSpeedUpPossible is true.
		animationSpeedUpButton.OnButtonPressed += Handle_SpeedUpAnimationButtonTapped;
		componentsAlligner.Reset();

		// Создаем MetaItem.
		MetaItem.Profile profile = new MetaItem.Profile();
		profile.itemRef = Reference.Find<ItemRef>(itemToUpgrade.refId);
		profile.item = itemToUpgrade;
		MetaItem oldItem = new MetaItem(profile, core);
		oldItemView.SetItem(oldItem);
		// Устанавливаем оверлей улучшения.
		oldItemUpgradeMeter.Value = (float) itemToUpgrade.upgrade/Reference.cache.upgradeRefs.Count;

		// The meter shows the level as a fraction of the number of upgrade levels; for example,
		// upgrade 2 of 5 refs gives 0.4. Once the level reaches the ref count, no ref exists to
		// index, so the item is shown as fully upgraded.
		if((int)itemToUpgrade.upgrade >= Reference.cache.upgradeRefs.Count)
		{
			// Больше улучшать нельзя.
			maxUpgradeText.SetActiveRecursively(true);
			bottom.SetActiveRecursively(false);
			UnityUtils.SetVisible(upgradeArrow, false);
			// With currencies true (the dialog first opens at max level), the item is centred at
			// once; with false (the refresh after an upgrade), it is left on the left placeholder
			// so Action_MaximumUpgrade can slide it to the middle.
			if (currencies)
			{
				oldItemView.transform.parent = oldItemMiddlePlaceholder.transform;
				oldItemView.transform.localPosition = Vector3.zero;
			}
			else
			{
				oldItemView.transform.parent = oldItemLeftPlaceholder.transform;
				oldItemView.transform.localPosition = Vector3.zero;
			}
		}
		else
		{
			// Улучшать можно.
			maxUpgradeText.SetActiveRecursively(false);
			bottom.SetActiveRecursively(true);
			UnityUtils.SetVisible(upgradeArrow, true);
			oldItemView.transform.parent = oldItemLeftPlaceholder.transform;
			oldItemView.transform.localPosition = Vector3.zero;
			// Новый предмет.
			Item newItem = new Item(itemToUpgrade);
			newItem.Upgrade(core);
			MetaItem.Profile newProfile = new MetaItem.Profile();
			newProfile.itemRef = profile.itemRef;
			newProfile.item = newItem;
			MetaItem newMetaItem = new MetaItem(newProfile, core);
			// The old meta item is passed too, which lets the preview view compare the two levels.
			newItemView.SetItem(newMetaItem, oldItem);

			if (currencies)
			{
				// Получаем ссылку на уровень улучшения.
				_upgradeRef = Reference.cache.upgradeRefs[(int) oldItemView.metaItem.item.upgrade];
				// The upgrade ref was just taken at the current level index, so it describes the
				// cost of going from this level to the next.
				if (_upgradeRef == null)
				{
					return;
				}

				// Cleared before the list is rebuilt, so counts from an earlier level or an
				// earlier call do not carry over into the hard price.
				_currencyNeeded.Clear();
				int rarityIndex = (int) newItem.GetReference().rarity;
				// The hard price starts at the base hard price for this rarity; the cost of each
				// reagent pack the player still lacks is added in the loop below.
				int precice = _upgradeRef.hardPrices[rarityIndex];
				// One CurrencyView is created for each reagent this rarity needs, and it is added
				// to the aligner that CheckResources and every animation step iterate.
				foreach (var c in _upgradeRef.currencies [rarityIndex])
				{
					GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CurrencyView");
					CurrencyView currencyView = go.GetComponent<CurrencyView>();
					currencyView.SetContent(_app, c);
					currencyView.OnCurrencyPurchased += Handle_CurrencyPurchased;
					currencyView.OnCurrencyPurchaseAttempt += Handle_CurrencyPurchaseAttempt;
					componentsAlligner.AddSprite(currencyView.GetComponent<SimpleSprite>());

					CurrencyRef cref = Reference.Find<CurrencyRef>(c.refId);
					ReagentShopItem necessaryCurrency = null;
					// Searches the reagent group of the shop config for the shop item whose id
					// matches the currency ref, to learn its pack size (multiplier) and pack
					// price.
					ShopConfigGroup group = _uiContext.shopConfig.groups[ShopConfig.REAGENT_INDEX];
					foreach (ShopConfigGroup.Reference item in group.itemRefs)
					{
						ReagentShopItem reagent = item.item as ReagentShopItem;
						if (reagent.id == cref.id)
						{
							necessaryCurrency = reagent;
							break;
						}
					}

					// Считаем, сколько валюты нужно докупить.
					int currentCurrencyCount = _app.coreCtx.player.GetCurrency(cref.id);
					// Shop packs hold multiplier units each, so the shortfall is rounded up to
					// whole packs. Example with multiplier 5 and 2 owned: needing 7 leaves 5
					// short, which is exactly 1 pack; needing 13 leaves 11 short, so 11/5+1 = 3
					// packs; needing 5 leaves 3 short, which is under one pack, so 1 pack.
					int neededCurrencyCount = (int) c.amount;
					// Nothing is recorded for a reagent the player already has enough of, so it
					// adds nothing to the hard price.
					if (neededCurrencyCount > currentCurrencyCount)
					{
						int count = 0;
						if (neededCurrencyCount - currentCurrencyCount < necessaryCurrency.multiplier)
						{
							count = 1;
						}
						else if ((neededCurrencyCount - currentCurrencyCount)%necessaryCurrency.multiplier == 0)
						{
							count = (neededCurrencyCount - currentCurrencyCount)/necessaryCurrency.multiplier;
						}
						else
						{
							count = (neededCurrencyCount - currentCurrencyCount)/necessaryCurrency.multiplier + 1;
						}

						// Example: base hard price 10, with 3 packs at price 4 each, gives 22. The
						// count is also saved so the hard purchase knows how many packs to grant.
						precice += count*necessaryCurrency.price;
						_currencyNeeded[necessaryCurrency] = count;
					}
				}

				// The hard button always succeeds (probability 100); its price includes buying the
				// missing reagents.
				CurrencyDialogButton hardButton = GetButton("hard").GetComponent<CurrencyDialogButton>();
				hardButton.SetPrice(precice);
				hardButton.SetProbability(100);

				// The soft button uses its own price and success chance per rarity and buys no
				// reagents, so CheckResources enables it only when every reagent is already on
				// hand.
				CurrencyDialogButton softButton = GetButton("soft").GetComponent<CurrencyDialogButton>();
				softButton.SetPrice(_upgradeRef.softPrices[rarityIndex]);
				softButton.SetProbability(_upgradeRef.softProbabilities[rarityIndex]);
				
				CheckResources();
			}
		}

		// Настройка туториала.
		if (core.isTutorial && !_tutorialPassed)
		{
			// Runs the first tutorial hint only once per dialog, because SetContent is called
			// again after every upgrade.
			BuyCurrencyTutorial();
			_tutorialPassed = true;
		}
	}


	/// <summary>
	/// While allowed, speeds up every Action_Updatable tenfold by raising the shared time scale;
	/// the scale returns to 1 when the sequence next sets animationSpeedUpPossible.
	/// </summary>
	private void Handle_SpeedUpAnimationButtonTapped()
	{
		if (animationSpeedUpPossible)
		{
			UIAnimationCurves.timeScale = 10.0f;
		}
	}


	/// <summary>
	/// Called by a CurrencyView after the player buys one reagent pack directly: it refreshes the
	/// soft button, removes one pack from the missing count for that reagent, and recomputes the
	/// hard price.
	/// </summary>
	void Handle_CurrencyPurchased(PlayerData.Currency currency, int price)
	{
		// Each view's own count has changed, so the soft button and the warning text are checked
		// again first.
		CheckResources();
		GameAnalytics.Log_UPGRADE_REAGENT_PURCHASE_SUCCESS(_currentItem, (int)_currentItem.upgrade, currency.refId, (int)currency.amount, price);

		CurrencyRef cref = Reference.Find<CurrencyRef>(currency.refId);
		ReagentShopItem necessaryCurrency = null;
		ShopConfigGroup group = _uiContext.shopConfig.groups[ShopConfig.REAGENT_INDEX];
		foreach (ShopConfigGroup.Reference item in group.itemRefs)
		{
			ReagentShopItem reagent = item.item as ReagentShopItem;
			if (reagent.id == cref.id)
			{
				necessaryCurrency = reagent;
				break;
			}
		}
		
		// Example: 3 packs missing becomes 2 after this purchase, and the hard price drops by one
		// pack price; at 1 or fewer, the entry is removed and the reagent adds nothing more.
		if (_currencyNeeded.ContainsKey(necessaryCurrency))
		{
			var count = _currencyNeeded[necessaryCurrency];
			if (count <= 1)
			{
				_currencyNeeded.Remove(necessaryCurrency);
			}
			else
			{
				_currencyNeeded[necessaryCurrency] = count - 1;
			}
		}
		
		// The hard price is rebuilt the same way SetContent builds it: the base hard price plus
		// the price times the count for each entry still missing.
		int rarityIndex = (int) _currentItem.GetReference().rarity;
		int precice = _upgradeRef.hardPrices[rarityIndex];
		foreach (var item in _currencyNeeded)
		{
			precice += item.Key.price*item.Value;
		}
		CurrencyDialogButton hardButton = GetButton("hard").GetComponent<CurrencyDialogButton>();
		hardButton.SetPrice(precice);
	}


	/// <summary>
	/// Only logs the tap; the purchase itself and its success callback are handled by the
	/// CurrencyView.
	/// </summary>
	void Handle_CurrencyPurchaseAttempt(PlayerData.Currency currency, int price)
	{
		GameAnalytics.Log_UPGRADE_REAGENT_PURCHASE_TAP(_currentItem, (int)_currentItem.upgrade, currency.refId, (int)currency.amount, price);
	}


	// Проверка ресурсов.
	protected void CheckResources()
	{
		// Проверяем достаточно ли ресурсов.
		bool success = true;
		// Success stays true only if every currency view reports enough; with no views, the soft
		// button is enabled and the warning is cleared.
		foreach (SpriteRoot s in componentsAlligner.sprites)
		{
			CurrencyView cv = s.GetComponent<CurrencyView>();
			success = success && cv.Enough();
		}

		GetButton("soft").GetComponent<CurrencyDialogButton>().Enable(success);
		if (success)
		{
			notEnoghResourceText.Text = string.Empty;
		}
		else
		{
			notEnoghResourceText.Text = Strings.GetString("Not enough resources");
		}
	}


	// Позиция звезды.
	private Vector3 GetStarPosition()
	{
		// Places the upgrade star over the centre of the meter segment for the level just gained,
		// measured from the meter's centre position.
		Vector3 position = oldItemUpgradeMeter.transform.position;
		// Example: width 200 with 5 levels gives segments 40 wide; a meter value of 0.4 (level 2
		// before the upgrade) gives 80 + 20 - 100 = 0, so the star sits at the meter centre, over
		// the third segment.
		float pieceW = oldItemUpgradeMeter.width/Reference.cache.upgradeRefs.Count;
		// The meter value is still the one from before the upgrade, because SetContent has not run
		// again yet, so the star lands on the segment just filled.
		float delta = (oldItemUpgradeMeter.width*oldItemUpgradeMeter.Value + pieceW/2.0f);
		delta -= oldItemUpgradeMeter.width/2.0f;
		position += new Vector3(delta, 0, 0);
		return position;
	}


	private void StartUpgradeAnimation()
	{
		// Each step starts when the one before it finishes. An ActionAccord groups steps that are
		// started together, and a nested ActionSequence runs its own steps in order.
		ActionSequence sequence = new ActionSequence();
		// 0. Включаем дополнительные фичи.
		sequence.Add(new ActionCall(delegate
		{
			// The skip button is allowed only for the flying part; it is turned off again before
			// the wait for the player's tap.
			animationSpeedUpPossible = true;
		}));
		// 1. Показываем блокатор и крутим валюты -- корректируем начальный угол обратно на 0 градусов.
		sequence.Add(new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, true));
		// With success true, the reagent highlights stay yellow when the rotation stops.
		sequence.Add(new Action_AnimateCurrenciesRotate(_app, componentsAlligner, true));
		// 3. Валюты движутся к звезде.
		//    Появляется звезда.
		//    Падает itemUpgradeDrop.
		//    Появляется текст.
		ActionAccord starAccord = new ActionAccord(new Action_MoveCurrenciesToStar(_app, componentsAlligner, 1.0f, GetStarPosition()),
																							new Action_AnimateUpgradeStar(_app, GetStarPosition(), upgradeStar),
																							new Action_OldItemDropFromTop(_app, this, oldItemDrop));
		// The level here is already the new one. A result text is shown only if a further level
		// exists; at the maximum, Action_MaximumUpgrade takes its place.
		if ((int)oldItemView.metaItem.item.upgrade < Reference.cache.upgradeRefs.Count)
		{
			starAccord.Add(new Action_AnimateResult(upgradeResultText, true));
		}
		sequence.Add(starAccord);
		// 4. Старый предмет заменяется на идентичный нвоому с анимацией.
		//    Через 3 секунды -- Анимация улетания звезды.
		sequence.Add(new Action_PostUpgradeStar(_app, this));

		// This branch runs when the item has just reached the last level: the item slides to the
		// centre while the overlay fades, and there is no tap wait or reagent refresh.
		if ((int)oldItemView.metaItem.item.upgrade >= Reference.cache.upgradeRefs.Count) // Предели улучшения больше не существует.
		{
			ActionAccord accord = new ActionAccord(new Action_MaximumUpgrade(_app, this, 1.0f),
			new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, false));

			sequence.Add(accord);
			sequence.Add(new ActionCall(delegate {
				animationSpeedUpPossible = false;
			} ));
		}
		else // Старый предмет остается для возможности дальнейшего улучшения.
		{
			sequence.Add(new ActionCall(delegate
			{
				animationSpeedUpPossible = false;
			}));
			// 5. Ждем прикосновения.
			sequence.Add(new Action_WaitForTap(upgradeOverlayButton.GetComponent<ButtonProcessor>(), upgradeStar));
			// 6. Текст исчезает.
			sequence.Add(new Action_HideResult(upgradeResultText));
			// 7. Скрываются старые валюты, показываются новые. Исчезает оверлей.
			ActionSequence renewCurrenciesSequence = new ActionSequence(new Action_ShowCurrencies(_app, componentsAlligner, 0.25f, false),
																								new Action_RenewCurrencies(_app, this),
																								new Action_ShowCurrencies(_app, componentsAlligner, 0.25f, true));

			ActionAccord accord = new ActionAccord(renewCurrenciesSequence, new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, false));
			sequence.Add(accord);
		}

		// The overlay button is hidden at the end of both branches, so it no longer catches taps
		// after the animation.
		sequence.Add(new ActionCall(delegate
		{
			UnityUtils.SetVisible(upgradeOverlayButton.gameObject, false);
		}));

		// During the tutorial, a finished upgrade closes the dialog and moves on to the next
		// tutorial stage.
		sequence.Add(new ActionCall(delegate
		{
			if (_app.coreCtx.isTutorial)
			{
				FinishTutorial();
			}
		}));

		sequence.Start();
	}


	private void StartBreakAnimation()
	{
		// The failure animation has the same opening and closing steps as the success one, but the
		// reagents crack instead of flying to a star, and the item is unchanged.
		ActionSequence sequence = new ActionSequence();
		// 0. Включаем дополнительные фичи.
		sequence.Add(new ActionCall(delegate
		{
			animationSpeedUpPossible = true;
		}));
		// 1. Показываем блокатор и крутим валюты -- корректируем начальный угол обратно на 0 градусов.
		sequence.Add(new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, true));
		// With success false, the highlight is turned white and hidden when the rotation ends.
		sequence.Add(new Action_AnimateCurrenciesRotate(_app, componentsAlligner, false));
		// 2. Валюты рассыпаются, затем появляется текст о неудаче.
		sequence.Add(new Action_BreakCurrencies(_app, componentsAlligner));
		sequence.Add(new Action_AnimateResult(upgradeResultText, false));
		sequence.Add(new ActionCall(delegate
		{
			animationSpeedUpPossible = false;
		}));
		// 3. Ждем прикосновения.
		sequence.Add(new Action_WaitForTap(upgradeOverlayButton.GetComponent<ButtonProcessor>(), upgradeStar));
		// 4. Текст исчезает.
		sequence.Add(new Action_HideResult(upgradeResultText));
		// 5. Скрываются старые валюты, показываются новые. Исчезает оверлей.
		ActionSequence renewCurrenciesSequence = new ActionSequence(new Action_ShowCurrencies(_app, componentsAlligner, 0.25f, false),
																							new Action_RenewCurrencies(_app, this),
																							new Action_ShowCurrencies(_app, componentsAlligner, 0.25f, true));

		// The reagents are renewed from the same item and level, because the spent reagents are
		// gone even though the upgrade failed.
		ActionAccord accord = new ActionAccord(renewCurrenciesSequence, new Action_ShowUpgradeOverlay(_app, upgradeOverlayButton, 0.35f, false));
		sequence.Add(accord);

		sequence.Add(new ActionCall(delegate
		{
			UnityUtils.SetVisible(upgradeOverlayButton.gameObject, false);
		}));
		
		sequence.Start();
	}


	/// <summary>
	/// The reagents for this rarity are deducted before the outcome is applied, so they are spent
	/// whether the upgrade succeeds or fails.
	/// </summary>
	private void TryUpgradeItem(int rarity, bool goodProbability, int price, string currency)
	{
		// For the hard path, OnButtonPressed has already granted any missing packs, so the balance
		// after this deduction covers what was bought; soft is allowed only when CheckResources
		// found enough.
		foreach (var curr in _upgradeRef.currencies[rarity])
		{
			_app.coreCtx.player.AddCurrency(-(int) curr.amount, curr.refId);
		}

		GameAnalytics.Log_ITEM_UPGRADE_ATTEMPT(_currentItem, (int)_currentItem.upgrade, price, currency, goodProbability);
		// The item inside oldItemView is upgraded in place, so later SetContent calls and the
		// animation steps read the new level from it.
		if (goodProbability)
		{
			// 1. Текущий предмет U.
			oldItemView.metaItem.item.Upgrade(_app.coreCtx);
			// 2. Анимация.
			StartUpgradeAnimation();
			// 3. Соц сети
			_app.socialHandler.ReportUpgradeItem((int)oldItemView.metaItem.item.upgrade, false);
		}
		else
		{
			// A failed roll leaves the item level unchanged; only the reagents and the soft price
			// are lost.
			StartBreakAnimation();
		}

		// Сохранение.
		_app.saveFlags.Set(SaveManager.SaveType.Core);
	}


	// Улучшение предмета.
	protected sealed override void OnButtonPressed(string buttonID)
	{
		// Rarity picks the per-rarity entries from the prices, chances and reagent lists of the
		// current upgrade ref.
		int rarityIndex = (int) _currentItem.GetReference().rarity;
		// HARD.
		GameAnalytics.Log_ITEM_UPGRADE_TAP(_currentItem, (int)_currentItem.upgrade, (buttonID == "hard") ? _upgradeRef.hardPrices[rarityIndex] : _upgradeRef.softPrices[rarityIndex], (buttonID == "hard"));
		// In the tutorial, the upgrade tap is also logged as a tutorial event.
		if (_app.coreCtx.isTutorial)
		{
			GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._16_UPGRADE_TAP);
		}

		// Пытаемся купить необходимые валюты -- уже имеющиеся.
		if (buttonID == "hard")
		{
			// The total is recomputed from _currencyNeeded so that it matches the price shown
			// after any single-pack purchases.
			int precice = 0;
			foreach (var item in _currencyNeeded)
			{
				precice += item.Key.price*item.Value;
			}
			precice = _upgradeRef.hardPrices[rarityIndex] + precice;

			// The reagent packs and the upgrade are paid for together, only if the player confirms
			// and can afford the total.
			if (StandardDialog.CanBuyDialog(_app, true, precice, "Upgrade Reagent purchase"))
			{
				// Начисляем деньги на аккаунт.
				foreach (var item in _currencyNeeded)
				{
					// Example: 3 packs of 5 grant 15 units, so a player holding 2 has 17, and
					// after TryUpgradeItem deducts 13 the player keeps 4.
					int boughtAmount = item.Key.multiplier*item.Value;
					int price = item.Key.price*item.Value;
					_app.coreCtx.player.AddCurrency(boughtAmount, item.Key.id);
					GameAnalytics.Log_UPGRADE_REAGENT_PURCHASE_SUCCESS(_currentItem, (int)_currentItem.upgrade, item.Key.id, boughtAmount, price);
				}
				// Cleared once the packs are granted, so a later refresh or purchase starts from
				// an empty list.
				_currencyNeeded.Clear();

				// The hard path always passes true, so it always succeeds.
				TryUpgradeItem(rarityIndex, true, _upgradeRef.hardPrices[rarityIndex], "hard");
			}
		}
		// SOFT
		else if (buttonID == "soft")
		{
			if (StandardDialog.CanBuyDialog(_app, false, _upgradeRef.softPrices[rarityIndex], "Upgrade Reagent purchase"))
			{
				// Random.Range with integers returns 0 to 99, so a chance of 30 succeeds on 30 of
				// the 100 rolls; 100 always succeeds and 0 never does.
				bool goodProbability = _upgradeRef.softProbabilities[rarityIndex] > UnityEngine.Random.Range(0, 100);
				TryUpgradeItem(rarityIndex, goodProbability, _upgradeRef.softPrices[rarityIndex], "soft");
			}
		}
	}


	// Тутор на покупку двух валют игроку для улучшения лука.
	private void BuyCurrencyTutorial()
	{
		// The tutorial points at the buy button of the last currency view in the aligner and locks
		// other UI input until that button is pressed.
		GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._14_UPGRADE_TAP_INVENTORY);

		SpriteRoot currencySprite = componentsAlligner.sprites[componentsAlligner.sprites.Count-1];
		ButtonProcessor button = currencySprite.GetComponent<CurrencyView>().buyButton;
		button.SetUILockUntilClick();
		// Создаем действие для пальца туториала.
		ActionTutorialFinger.Params param = new ActionTutorialFinger.Params(_app.uiCamera, button.transform.position);
		// The finger and the tip both stop when the button is pressed; that same press then starts
		// the next hint, which points at the hard button.
		param.zShift = -90.0f;
		ActionTutorialFinger tutorialAction = new ActionTutorialFinger(_app, param);
		// Создаем модель для диалога и объскняем игроку, что от него требуется.
		ShowTipAction.Profile profile = new ShowTipAction.Profile(_app.uiCamera, ShowTipAction.Profile.Behaviour.DESTROY_BY_CALL);
		profile.title = Strings.GetString("TutorialBuyCurrency_title");
		profile.description = Strings.GetString("TutorialBuyCurrency_description");
		profile.depth = 0.0f;

		ShowTipAction tipAction = new ShowTipAction(_app, profile);
		// Обработчик по нажатию.
		button.OnButtonPressed += tutorialAction.Terminate;
		// The tip uses DESTROY_BY_CALL, so it stays on screen until this Terminate call runs.
		button.OnButtonPressed += tipAction.Terminate;

		tutorialAction.Start();
		tipAction.Start();

		// Chains the tutorial: buying the reagent moves on to the hint for the hard upgrade.
		button.OnButtonPressed += UpgradeBowTutorial;
	}


	// Тутор на покупку за ильмариты улучшения.
	private void UpgradeBowTutorial()
	{
		// This second hint locks input to the hard button, so the only way forward is the paid
		// upgrade, which this dialog's OnButtonPressed handles.
		GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._15_ELEMENT_BUY);

		ButtonProcessor button = GetButton("hard").GetComponent<ButtonProcessor>();
		button.SetUILockUntilClick();
		// Создаем действие для пальца туториала.
		ActionTutorialFinger.Params param = new ActionTutorialFinger.Params(_app.uiCamera, button.transform.position);
		param.zShift = -90.0f;
		ActionTutorialFinger tutorialAction = new ActionTutorialFinger(_app, param);
		// Создаем модель для диалога и объскняем игроку, что от него требуется.
		ShowTipAction.Profile profile = new ShowTipAction.Profile(_app.uiCamera, ShowTipAction.Profile.Behaviour.DESTROY_BY_CALL);
		profile.title = Strings.GetString("TutorialUpgradeForHard_title");
		profile.description = Strings.GetString("TutorialUpgradeForHard_description");
		profile.align = TipWindow.Align.TOP;
		profile.depth = 0.0f;

		ShowTipAction tipAction = new ShowTipAction(_app, profile);
		// Обработчик по нажатию.
		
		float start = Time.timeScale;
		// The game time scale is captured before the finger sequence starts; the sequence sets it
		// to 1 and then restores the captured value before the finger action runs.
		ActionSequence hideSeq = new ActionSequence(
			new ActionCall(delegate {
				Time.timeScale = 1.0f;
			}),
			new ActionCall(delegate {
				Time.timeScale = start;
			}),
			tutorialAction
		);
		// Pressing the hard button ends the finger sequence and the tip, then grants the tutorial
		// reward.
		button.OnButtonPressed += hideSeq.Terminate;
		button.OnButtonPressed += tipAction.Terminate;

		hideSeq.Start();
		tipAction.Start();

		button.OnButtonPressed += SaveTutorialProgress;
	}


	// Сохранение результатов тутора.
	private void SaveTutorialProgress()
	{
		// The tutorial reward goes through CaldaTecHelper for premium currency and through the
		// player's money for any other type.
		if (_app.coreCtx.tutorial.GetCfg().upgradeRewardCurrency == "hard")
		{
			// For the premium case, the reward goes through an external currency helper rather
			// than player money.
			CaldaTecHelper.AddCurrency(_app.coreCtx.tutorial.GetCfg().upgradeRewardQuantity, "CREDIT_IN_GAME_AWARD", "Upgrade Reward");
		}
		else
		{
			_app.coreCtx.player.AddMoney(_app.coreCtx.tutorial.GetCfg().upgradeRewardCurrency, _app.coreCtx.tutorial.GetCfg().upgradeRewardQuantity);
		}
		// The stage is completed and a core save is flagged in the same handler, so the reward and
		// the stage progress are saved together.
		_app.coreCtx.tutorial.CompleteStage();
		_app.saveFlags.Set(SaveManager.SaveType.Core);
	}


	// Окончание тутора.
	private void FinishTutorial()
	{
		// Runs as the last step of the success animation in the tutorial; it closes this dialog
		// and then moves to the next stage.
		GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._17_UPGRADE_ANIMATION_SUCCESS);
		CloseDialog();
		_app.NextTutorialStage();
	}


	/// <summary>
	/// Base class for the timed animation steps: each runs per frame from the application's update
	/// event until Done is called.
	/// </summary>
	public class Action_Updatable : GameAction
	{
		protected App _app;
		protected float _startTime;
		protected float _time;
		protected float _deltaTime;
		protected float _lastTime;

		public Action_Updatable(App app)
		{
			_app = app;
		}

		/// <summary>
		/// Time is measured from real time since startup, so it keeps advancing even when the
		/// game's Time.timeScale is changed.
		/// </summary>
		public override void Start()
		{
			base.Start();
			_startTime = Time.realtimeSinceStartup;
			_app.unityApplication.OnUpdate += OnUpdateAction;
			_lastTime = 0;
		}

		private void OnUpdateAction()
		{
			// The whole elapsed time is multiplied by the shared scale; raising it to 10 makes the
			// elapsed time jump, so running actions reach their end almost at once.
			_time = (Time.realtimeSinceStartup - _startTime)*UIAnimationCurves.timeScale;
			_deltaTime = _time - _lastTime;
			OnUpdate();
			_lastTime = _time;
		}

		protected virtual void OnUpdate()
		{
		}

		/// <summary>
		/// Unsubscribes before Finish, so the action stops getting updates as soon as it is done.
		/// </summary>
		protected void Done()
		{
			_app.unityApplication.OnUpdate -= OnUpdateAction;
			Finish();
		}
	}

	// ====================================================

	public class Action_RealtimeDelay : Action_Updatable
	{
		private float _delay;

		public Action_RealtimeDelay(App app, float delay) : base(app)
		{
			_delay = delay;
		}

		/// <summary>
		/// Finishes once the scaled elapsed time passes the delay; Action_BreakCurrencies uses it
		/// to stagger the cracks.
		/// </summary>
		protected override void OnUpdate()
		{
			if (_time > _delay)
			{
				Done();
			}
		}
	}

	// ====================================================

	private class Action_ShowUpgradeOverlay : Action_Updatable
	{
		/// <summary>
		/// True fades the overlay in and false fades it out, over the given duration.
		/// </summary>
		private bool _show;
		private float _duration;
		private UIButton _overlayButton;
		private PackedSprite _overlay;
		private Color _color;

		public Action_ShowUpgradeOverlay(App app, UIButton overlayButton, float duration, bool show) : base(app)
		{
			_overlayButton = overlayButton;
			_duration = duration;
			_show = show;
		}

		public override void Start()
		{
			base.Start();
			UnityUtils.SetVisible(_overlayButton.gameObject, true);
			// Looked up once the button shows: the children of a hidden button are not searched.
			_overlay = _overlayButton.GetComponentInChildren<PackedSprite>();
			// The colour starts as all zeros, so only its alpha changes and the overlay is black.
			_color.a = GetAlpha();
			_overlay.SetColor(_color);
		}

		private float GetAlpha()
		{
			// Alpha runs linearly up to at most 0.8. Example: 0.175 s into a 0.35 s fade-in gives
			// 0.4; at the same point of a fade-out it gives 0.4 as well, because the fraction is
			// inverted first.
			float delta = Mathf.Clamp01(_time/_duration);
			if (!_show)
			{
				delta = 1.0f - delta;
			}
			return delta*0.8f;
		}

		protected override void OnUpdate()
		{
			_color.a = GetAlpha();
			_overlay.SetColor(_color);
			if (_time >= _duration)
			{
				Done();
			}
		}
	}

	// ====================================================

	private class Action_AnimateUpgradeStar : Action_Updatable
	{
		private Vector3 _target;
		private UIAnimationCurves _curves;
		private PackedSprite _upgradeStar;
		private bool _upgradeStarVisible;

		public Action_AnimateUpgradeStar(App app, Vector3 target, PackedSprite upgradeStar)
			: base(app)
		{
			_target = target;
			_upgradeStar = upgradeStar;
			_curves = upgradeStar.GetComponent<UIAnimationCurves>();
		}

		public override void Start()
		{
			base.Start();
			Vector3 position = _upgradeStar.transform.position;
			// The star moves to the target x and y but keeps its own depth, so its draw order does
			// not change.
			_upgradeStar.transform.position = new Vector3(_target.x, _target.y, position.z);
		}

		protected override void OnUpdate()
		{
			// After a 0.8 s scaled delay the star is shown and its curves play; the step ends only
			// when they report finishing.
			if (_time > 0.8f && !_upgradeStarVisible)
			{
				_curves.OnFinish += OnFinished;
				_curves.Play();
				UnityUtils.SetVisible(_upgradeStar.gameObject, true);
				_upgradeStarVisible = true;
			}
		}

		private void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			Done();
		}
	}

	// ====================================================

	private class Action_PostUpgradeStar : GameAction
	{
		private CraftingDialog _dialog;
		private App _app;
		
		public Action_PostUpgradeStar(App app, CraftingDialog dialog)
		{
			_dialog = dialog;
			_app = app;
		}

		public override void Start()
		{
			base.Start();
			UnityUtils.SetVisible(_dialog.oldItemDrop.gameObject, false);
			UnityUtils.SetVisible(_dialog.upgradeStar.gameObject, false);
			// Resets the old item's animation curves to their first frame before the views are
			// refreshed.
			_dialog.oldItemView.GetComponentInChildren<UIAnimationCurves>().Sample(0);
			// Passing false refreshes only the item views: the old view now shows the upgraded
			// item and the preview shows the level after it. The currency views are not rebuilt
			// here.
			_dialog.SetContent(_dialog.oldItemView.metaItem.item, _app.coreCtx, false);
			Finish();
		}
	}

	// ====================================================

	private class Action_MoveCurrenciesToStar : Action_Updatable
	{
		private UISpritesAlligner _aligner;
		private Vector3 _target;
		private float _duration;
		private List<AnimationCurve> _curvesX = new List<AnimationCurve>();
		private List<AnimationCurve> _curvesY = new List<AnimationCurve>();
		private List<float> _finalRotation = new List<float>();
		private List<float> _startRotation = new List<float>();
		private AnimationCurve _curveScale = new AnimationCurve();
		private AnimationCurve _curveScaleBuy = new AnimationCurve();
		private List<Transform> _transforms = new List<Transform>();
		private List<Transform> _transformsBuy = new List<Transform>();

		public Action_MoveCurrenciesToStar(App app, UISpritesAlligner aligner, float duration, Vector3 target)
			: base(app)
		{
			_target = target;
			_aligner = aligner;
			_duration = duration;
		}

		/// <summary>
		/// Smooths each key's tangents with weight 0, so the paths through the key points are
		/// smooth.
		/// </summary>
		private void SmoothTangents(AnimationCurve curve)
		{
			for (int keyCount = curve.length,
			     i = 0; i < keyCount; i++)
			{
				curve.SmoothTangents(i, 0.0f);
			}
		}

		public override void Start()
		{
			base.Start();
			foreach (SpriteRoot s in _aligner.sprites)
			{
				CurrencyView cv = s.GetComponent<CurrencyView>();

				Transform t = cv.backgroundSprite.transform;
				// Each reagent background moves 3 units nearer on z while it flies.
				t.localPosition += new Vector3(0, 0, -3.0f);
				_transforms.Add(t);

				_transformsBuy.Add(cv.priceBackground.transform);

				AnimationCurve curveTX = new AnimationCurve();
				AnimationCurve curveTY = new AnimationCurve();
				curveTX.AddKey(new Keyframe(0.0f, t.position.x));
				curveTY.AddKey(new Keyframe(0.0f, t.position.y));

				// Each flight path runs through a point halfway to the star, lifted 100 to 200
				// units at random, keyed at 0, 0.6 and 1.0 seconds.
				curveTX.AddKey(new Keyframe(0.6f, (t.position.x + _target.x)*0.5f));
				curveTY.AddKey(new Keyframe(0.6f, (t.position.y + _target.y)*0.5f + UnityEngine.Random.Range(100.0f, 200.0f)));

				curveTX.AddKey(new Keyframe(1.0f, _target.x));
				curveTY.AddKey(new Keyframe(1.0f, _target.y));

				SmoothTangents(curveTX);
				SmoothTangents(curveTY);

				_curvesX.Add(curveTX);
				_curvesY.Add(curveTY);
				
				// Each reagent spins 200 to 400 degrees per scaled second, in a random direction.
				float angle = UnityEngine.Random.Range(200.0f, 400.0f);
				angle *= (UnityEngine.Random.Range(0, 2) == 0 ? 1.0f : -1.0f);
				_finalRotation.Add(angle);
				_startRotation.Add(t.localRotation.eulerAngles.z);
			}

			_curveScale.AddKey(new Keyframe(0, 1));
			_curveScale.AddKey(new Keyframe(0.5f, 0.6f));
			_curveScale.AddKey(new Keyframe(1, 0.1f));
			SmoothTangents(_curveScale);

			_curveScaleBuy.AddKey(new Keyframe(0, 1));
			// The price tag shrinks to nothing by 0.5 s, while the reagent itself shrinks to 0.1
			// at 1 s.
			_curveScaleBuy.AddKey(new Keyframe(0.5f, 0.0f));
			SmoothTangents(_curveScaleBuy);

			SoundManager.PlaySound("CraftingSuccessFly");
		}

		protected override void OnUpdate()
		{
			float factor = _time/_duration;
			int count = _curvesX.Count;
			for(int i = 0; i < count; ++i)
			{
				Vector3 pos = _transforms[i].position;
				// The curves are sampled at elapsed seconds, not at the duration fraction, so
				// their key times match the 1.0 duration passed by StartUpgradeAnimation; Evaluate
				// holds the last key after it.
				pos.x = _curvesX[i].Evaluate(_time);
				pos.y = _curvesY[i].Evaluate(_time);
				_transforms[i].position = pos;

				float scale = _curveScale.Evaluate(_time);
				_transforms[i].localScale = new Vector3(scale, scale, 1);

				_transforms[i].localRotation = Quaternion.Euler(0, 0, _time*_finalRotation[i] + _startRotation[i]);
			
				scale = _curveScaleBuy.Evaluate(_time);
				_transformsBuy[i].localScale = new Vector3(scale, scale, 1);
			}
			// At the end, the reagents are collapsed to zero scale and put back at their local
			// origin, so they stay hidden until Action_RenewCurrencies rebuilds them.
			if (factor >= 1)
			{
				for(int i = 0; i < count; ++i)
				{
					_transforms[i].localScale = new Vector3(0, 0, 1);
					_transforms[i].localPosition = Vector3.zero;

					_transformsBuy[i].localScale = new Vector3(0, 0, 1);
				}
				Done();
			}
		}
	}

	// ====================================================

	private class Action_AnimateCurrenciesRotate : Action_Updatable
	{
		private UISpritesAlligner _aligner;
		private bool _success;

		public Action_AnimateCurrenciesRotate(App app, UISpritesAlligner aligner, bool success)
			: base(app)
		{
			_aligner = aligner;
			_success = success;
		}

		public override void Start()
		{
			base.Start();

			int i = 0;
			// A random starting point of up to 0.2 plus 0.05 more for each following view makes
			// the reagents rotate out of step with each other.
			float firstPart = UnityEngine.Random.Range(0.0f, 0.2f);
			foreach (SpriteRoot s in _aligner.sprites)
			{
				CurrencyView cv = s.GetComponent<CurrencyView>();
				UnityUtils.SetVisible(cv.selectionSprite.gameObject, true);
				cv.selectionSprite.Color = Color.yellow;
				cv.upgradeRotation.Play();
				cv.upgradeRotation.SetTime(firstPart + 0.05f*i);
				++i;

				int count = cv.upgradeRotation.RotationZ.length;
				Keyframe keyframe = cv.upgradeRotation.RotationZ[count-1];
				// The final rotation key is given a random tilt between -10 and 10 degrees, so
				// each reagent comes to rest at a slightly different angle.
				keyframe.value = UnityEngine.Random.Range(-10.0f, 10.0f);
				cv.upgradeRotation.RotationZ.MoveKey(count-1, keyframe);
				cv.upgradeAnimation.CollectElements();
				cv.upgradeAnimation.Play();
			}

			SoundManager.PlaySound("CraftingStartChimes");
		}

		protected override void OnUpdate()
		{
			// After one scaled second, success keeps the yellow highlight and stops the rotation;
			// failure clears and hides the highlight and stops the upgrade animation.
			if (_time >= 1.0f)
			{
				foreach (SpriteRoot s in _aligner.sprites)
				{
					CurrencyView cv = s.GetComponent<CurrencyView>();
					if (_success)
					{
						cv.selectionSprite.Color = Color.yellow;
						cv.upgradeRotation.Stop();
					}
					else
					{
						cv.selectionSprite.Color = Color.white;
						UnityUtils.SetVisible(cv.selectionSprite.gameObject, false);
						cv.upgradeAnimation.Stop();
					}
				}
				Done();
			}
		}
	}

	// ====================================================

	private class Action_BreakCurrencies : ActionAccord
	{
		private UISpritesAlligner _aligner;
		private App _app;

		public Action_BreakCurrencies(App app, UISpritesAlligner aligner)
		{
			_aligner = aligner;
			_app = app;
		}

		public override void Start()
		{
			// Picks a random start among the crack animations; each later view takes the next
			// name, wrapping after crack2.
			int anim = (UnityEngine.Random.Range(0,2)) % 3;
			foreach (SpriteRoot s in _aligner.sprites)
			{
				ActionSequence sequence = new ActionSequence();
				// Each view gets its own sequence with a random delay of up to 0.25 s before its
				// crack plays; the sequences are added to this accord before its base Start runs.
				sequence.Add(new Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.0f, 0.25f)));
				CurrencyView view = s.GetComponent<CurrencyView>();
				string animation = "crack" + anim;
				anim = (anim + 1) % 3;
				sequence.Add(new ActionCall(delegate
				{
					UnityUtils.SetVisible(view.cracksSprite.gameObject, true);
					view.cracksSprite.PlayAnim(animation);
				}));
				Add(sequence);
			}
			base.Start();

			SoundManager.PlaySound("CraftingFailBreak");
		}
	}

	// ====================================================

	private class Action_AnimateResult : GameAction
	{
		private bool _success;
		private SpriteText _resultText;
		private UIAnimationCurves _curves;
		private UIAnimationCurves _curvesTap;

		public Action_AnimateResult(SpriteText resultText, bool success)
		{
			_resultText = resultText;
			_success = success;
		}

		public override void Start()
		{
			base.Start();
			
			UnityUtils.SetVisible(_resultText.gameObject, true);
			
			// The result text plays its own curves first; the child tap prompt is reset and
			// hidden, then shown once those curves finish.
			_curves = _resultText.GetComponent<UIAnimationCurves>();
			_curves.OnFinish += OnFinished;
			_curves.Play();

			_curvesTap = UnityUtils.FindChild(_resultText.gameObject, "UpgradeText").GetComponent<UIAnimationCurves>();
			UnityUtils.SetVisible(_curvesTap.gameObject, false);
			_curvesTap.Sample(0);
			_curvesTap.Stop();

			if (_success)
			{
				_resultText.Color = Color.white;
				_resultText.Text = Strings.GetString("Upgrade SUCCESSFUL!");
				SoundManager.PlaySound("CraftingSuccessText");
			}
			else
			{
				_resultText.Color = Color.red;
				_resultText.Text = Strings.GetString("Upgrade FAILED!");
				SoundManager.PlaySound("CraftingFailText");
			}
		}

		private void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			
			UnityUtils.SetVisible(_curvesTap.gameObject, true);
			_curvesTap.Play();
			
			Finish();
		}
	}

	// ====================================================

	private class Action_HideResult : GameAction
	{
		private SpriteText _resultText;

		public Action_HideResult(SpriteText resultText)
		{
			_resultText = resultText;
		}

		public override void Start()
		{
			base.Start();
			UnityUtils.SetVisible(_resultText.gameObject, false);
			UnityUtils.FindChild(_resultText.gameObject, "UpgradeText").GetComponent<UIAnimationCurves>().Stop();
			Finish();
		}
	}

	// ====================================================

	private class Action_WaitForTap : GameAction
	{
		private ButtonProcessor _processor;
		private PackedSprite _upgradeStar;

		public Action_WaitForTap(ButtonProcessor processor, PackedSprite upgradeStar)
		{
			_processor = processor;
			_upgradeStar = upgradeStar;
		}

		public override void Start()
		{
			base.Start();
			// A one-shot handler: it unsubscribes on the first press, so later presses of the
			// overlay button do not finish this step again.
			_processor.OnButtonPressed += OnPressed;
		}

		private void OnPressed()
		{
			_processor.OnButtonPressed -= OnPressed;
			UnityUtils.SetVisible(_upgradeStar.gameObject, false);
			Finish();
		}
	}

	// ====================================================

	private class Action_RenewCurrencies : GameAction
	{
		private CraftingDialog _dialog;
		private App _app;

		public Action_RenewCurrencies(App app, CraftingDialog dialog)
		{
			_dialog = dialog;
			_app = app;
		}

		public override void Start()
		{
			base.Start();
			// Rebuilds the currency views for the item's current level. Each new view is then
			// scaled to zero so the following Action_ShowCurrencies step can grow them in.
			_dialog.SetContent(_dialog.oldItemView.metaItem.item, _app.coreCtx, true);
			foreach (SpriteRoot s in _dialog.componentsAlligner.sprites)
			{
				s.transform.localScale = new Vector3(0.0f, 0.0f, 1);
			}
			Finish();
		}
	}

	// ====================================================

	private class Action_ShowCurrencies : Action_Updatable
	{
		private UISpritesAlligner _aligner;
		private float _duration;
		private bool _show;
		private List<Transform> _transforms = new List<Transform>();

		public Action_ShowCurrencies(App app, UISpritesAlligner aligner, float duration, bool show) : base(app)
		{
			_show = show;
			_aligner = aligner;
			_duration = duration;
		}

		public override void Start()
		{
			base.Start();
			// Transforms are collected at Start, not in the constructor. This way the hiding step
			// gets the old views, and the showing step, which starts after the renew step, gets
			// the newly built ones.
			foreach (SpriteRoot s in _aligner.sprites)
			{
				_transforms.Add(s.transform);
			}
		}

		protected override void OnUpdate()
		{
			float factor = _time/_duration;
			// Example: 0.125 s into a 0.25 s step gives scale 0.5 whether showing or hiding; the
			// scale is clamped to the 0 to 1 range.
			float scale = (_show ? factor : 1.0f - factor);
			scale = Mathf.Clamp01(scale);
			foreach (Transform t in _transforms)
			{
				t.localScale = new Vector3(scale, scale, 1);
			}
			if (factor >= 1)
			{
				Done();
			}
		}
	}

	// ====================================================

	private class Action_OldItemDropFromTop : Action_Updatable
	{
		private UIAnimationCurves _curves;
		private UIAnimationCurves _oldItemCurves;
		private ItemCraftElement _dropItem;
		private CraftingDialog _dialog;
		private bool _visible;

		public Action_OldItemDropFromTop(App app, CraftingDialog dialog, ItemCraftElement dropItem) : base(app)
		{
			_dialog = dialog;
			_dropItem = dropItem;
			_curves = dropItem.GetComponent<UIAnimationCurves>();
			_oldItemCurves = dialog.oldItemView.GetComponentInChildren<UIAnimationCurves>();
		}

		protected override void OnUpdate()
		{
			// After 0.8 scaled seconds, the drop element appears showing the preview's meta item,
			// and its fall plays together with the old item's curves; the step ends when the fall
			// finishes.
			if (_time > 0.8f && !_visible)
			{
				UnityUtils.SetVisible(_dropItem.gameObject, true);
				_dropItem.SetItem(_dialog.newItemView.metaItem);
				_curves.OnFinish += OnFinished;
				_curves.Play();
				_visible = true;
				_oldItemCurves.Play();
			}
		}

		private void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			_oldItemCurves.Stop();
			_curves.Stop();
			Done();
		}
	}

	// ====================================================

	private class Action_MaximumUpgrade : Action_Updatable
	{
		private float _duration;
		private CraftingDialog _dialog;
		private AnimationCurve _oldItemCurveX = new AnimationCurve();

		public Action_MaximumUpgrade(App app, CraftingDialog dialog, float duration) : base(app)
		{
			_dialog = dialog;
			_duration = duration;
		}

		public override void Start()
		{
			base.Start();
			// The item's x moves from the left placeholder to the middle one along keys at 0 and 1
			// second; the step is given a 1.0 duration, so the keys match its end.
			_oldItemCurveX.AddKey(new Keyframe(0.0f, _dialog.oldItemLeftPlaceholder.position.x));
			_oldItemCurveX.AddKey(new Keyframe(1.0f, _dialog.oldItemMiddlePlaceholder.position.x));
		}

		protected override void OnUpdate()
		{
			float factor = _time / _duration;
			Vector3 oip = _dialog.oldItemView.transform.position;
			_dialog.oldItemView.transform.position = new Vector3(_oldItemCurveX.Evaluate(_time), oip.y, oip.z);
			if (factor >= 1)
			{
				Done();
			}
		}
	}
}

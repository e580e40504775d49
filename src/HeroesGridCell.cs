/*
 * A Unity component that draws one hero tile in the heroes grid: a portrait, up to three buttons,
 * price and discount plates, level plates, a message overlay, an unlock message and a training
 * timer. The owning HeroesGridItem calls Initilize, then SetHero, then SetScrollList. SetHero
 * wires each button and the portrait click to a delegate field rather than to a fixed method, so
 * the action a press fires is chosen later. UpdateOwnStatus reads the bound item's flags, hides
 * every optional widget, picks one DisplayScenario and then reveals only that scenario's widgets
 * and sets its handlers. The handlers pass the bound item out through public events for the owning
 * screen to act on.
 */
using System;
using UnityEngine;

public class HeroesGridCell : MonoBehaviour
{
	public CustomButton leftButton;
	public CustomButton rightButton;
	public CustomButton middleButton;
	public PackedSprite ribbon;
	public SpriteText ribbonText;
	public TextScale ribbonScale;
	public GameObject priceRibbon;
	public GameObject pricePlate;
	public SpriteText priceText;
	public GameObject scIcon;
	public GameObject hcIcon;
	public GameObject discountPricePlate;
	public SpriteText oldPriceText;
	public SpriteText newPriceText;
	public GameObject oldSCIcon;
	public GameObject oldHCIcon;
	public GameObject newSCIcon;
	public GameObject newHCIcon;
	public GameObject levelPlate;
	public SpriteText levelValue;
	public GameObject prevLevelPlate;
	public SpriteText prevLevelValue;
	public GameObject messageOverlay;
	public SpriteText messageText;
	public Transform messageMiddleAnchor;
	public Transform messageUpperAnchor;
	public GameObject timerPlate;
	public SpriteText timerValue;
	public GameObject timerClockIcon;
	public GameObject timerUnavailableIcon;
	public ButtonProcessor debugButton;
	public GameObject unlockMessage;
	public SpriteText unlockPartyLevelText;
	public TextScale unlockPartyLevelTextScale;
	public SaleBadge saleBadge;

	/// <summary>
	/// Created in SetHero. GetSize returns zero until it exists, and SetScrollList and Flash
	/// dereference it, so they need SetHero to have run first.
	/// </summary>
	private HeroFullPortrait _heroPortrait;
	private HeroesGridItem _heroItem;
	private UIContext _uiContext;

	/// <summary>
	/// UpdateOwnStatus assigns these per scenario. The button lambdas read them only at press time,
	/// so changing a field changes what a press does without subscribing again. A button hidden by
	/// the reset in UpdateOwnStatus may still hold a handler from an earlier scenario.
	/// </summary>
	private Action leftButtonHandler;
	private Action rightButtonHandler;
	private Action middleButtonHandler;
	private Action clickPortraitHandler;

	public event Action<HeroesGridItem> OnHeroHireAttempt;
	public event Action<HeroesGridItem> OnHeroAssignAttempt;
	public event Action<HeroesGridItem> OnHeroDismissAttempt;
	public event Action<HeroesGridItem> OnHeroTrainAttempt;
	public event Action<HeroesGridItem> OnHeroTrainSpeedUpAttempt;
	public event Action<HeroesGridItem> OnHeroNonContextPortraitClick;
	public event Action<HeroesGridItem> OnHeroSpendPointsClick;
	public event Action<HeroesGridItem> OnHeroInfoAttempt;

	/// <summary>
	/// UpdateOwnStatus chooses exactly one value on each call. The order of its checks sets the
	/// precedence: a level lock beats a store-front event, and training beats unspent skill points.
	/// </summary>
	private enum DisplayScenario
	{
		HIREABLE_ONLY = 0,
		ON_STORE_FRONT = 1,
		OWNED_ONLY = 2,
		OWNED_AND_UNSPENT = 3,
		TRAINING_PENDING = 4,
		TRAINING_IN_PROGRESS = 5,
		TRAINING_COMPLETE = 6,
		BLOCKED = 7,
		LOCKED_BY_LEVEL = 8,
	}

	/// <summary>
	/// Stores the context used for Price, OldPrice and Sale. It must be called before any
	/// UpdateOwnStatus call that shows a price.
	/// </summary>
	public void Initilize(UIContext uiContext) {
		_uiContext = uiContext;
	}

	/// <summary>
	/// Binds the cell to one item for its whole life. The guard also stops the button and portrait
	/// lambdas from being subscribed twice, which would fire each handler twice per press.
	/// </summary>
	public void SetHero(HeroesGridItem heroItem) {
		if (_heroItem != null) {
			throw new Exception("Hero can be setted-up only once.");
		}
		GameObject portraitObject = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroFull");
		if (_heroPortrait != null) {
			Destroy(_heroPortrait.gameObject);
		}
		_heroItem = heroItem;
		// Parents the new portrait to this cell at local origin, so the portrait sits centred in
		// the cell and moves with it.
		portraitObject.transform.parent = transform;
		portraitObject.transform.localPosition = Vector3.zero;
		_heroPortrait = portraitObject.GetComponent<HeroFullPortrait>();
		_heroPortrait.SetContent(heroItem.heroRef);
		_heroPortrait.selected = false;

		// Each lambda reads its handler field at press time, not at subscription time.
		leftButton.OnButtonPressed += () => LangUtils.InvokeEvent(leftButtonHandler);
		rightButton.OnButtonPressed += () => LangUtils.InvokeEvent(rightButtonHandler);
		middleButton.OnButtonPressed += () => LangUtils.InvokeEvent(middleButtonHandler);

		leftButton.size = CustomButton.Size.small;
		rightButton.size = CustomButton.Size.small;
		middleButton.size = CustomButton.Size.small;

		UnityUtils.SetVisible(debugButton.gameObject, false);

		// A portrait click goes through its own delegate, so in some scenarios tapping the
		// portrait does the same thing as the main button.
		_heroPortrait.GetComponent<ButtonProcessor>().OnButtonPressed += () => LangUtils.InvokeEvent(clickPortraitHandler);

		// Renders the first time using whatever flags the item holds at this moment.
		UpdateOwnStatus();
	}

	/// <summary>
	/// HeroesGridColumn uses this size to lay out and stack cells. It returns Vector2.zero before
	/// SetHero has created the portrait.
	/// </summary>
	public Vector2 GetSize() {
		if (_heroPortrait != null) {
			return _heroPortrait.GetComponent<ButtonProcessor>().size;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Gives the same scroll list to the four ButtonProcessor components: the portrait's and the
	/// three buttons'.
	/// </summary>
	public void SetScrollList(IUIObject scrollList) {
		_heroPortrait.GetComponent<ButtonProcessor>().SetScrollList(scrollList);
		leftButton.GetComponent<ButtonProcessor>().SetScrollList(scrollList);
		rightButton.GetComponent<ButtonProcessor>().SetScrollList(scrollList);
		middleButton.GetComponent<ButtonProcessor>().SetScrollList(scrollList);
	}

	public void Flash() {
		_heroPortrait.Flash();
	}

	/// <summary>
	/// Rebuilds the whole tile from _heroItem.state. It works in four steps: compute the level
	/// plates, reset every optional widget, classify the item into a DisplayScenario, then turn on
	/// that scenario's widgets and handlers. It is safe to call again after the state changes,
	/// because the reset removes whatever the previous scenario showed.
	/// </summary>
	public void UpdateOwnStatus() {
		FlagsWrapper<HeroesGridItem.State> state = _heroItem.state;
		bool assigned = state.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY);
		bool showMessage = state.Has(HeroesGridItem.State.HAS_UNSPENT_SKILLS) || state.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS);
		bool training = state.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS);
		bool owned = state.Has(HeroesGridItem.State.OWNED_BY_PLAYER);
		bool showPrevLevel = state.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS);
		int level = 0;
		int prevLevel = 0;
		if (owned) {
			// During training the main plate shows the level being trained toward and the
			// previous-level plate shows the current level. For example, a level 4 hero in
			// training shows 5, with 4 on the previous plate. The hero is only read when the owned
			// or training flag is set.
			level = training ? _heroItem.hero.level + 1 : _heroItem.hero.level;
		}
		if (showPrevLevel) {
			prevLevel = _heroItem.hero.level;
		}

		_heroPortrait.selected = assigned;
		UnityUtils.SetVisible(messageOverlay, showMessage);
		UnityUtils.SetVisible(levelPlate, owned);
		UnityUtils.SetVisible(prevLevelPlate, showPrevLevel);
		if (owned) {
			levelValue.Text = level.ToString();
		}
		if (showPrevLevel) {
			prevLevelValue.Text = prevLevel.ToString();
		}
		// Moves the message back to the middle anchor. TRAINING_IN_PROGRESS is the only scenario
		// that moves it to the upper anchor, so without this reset it would stay there afterwards.
		messageText.transform.position = messageMiddleAnchor.position;

		// Reset: hide every optional widget and restore the default colours, blinking and portrait
		// handler. Each case below then only turns on what it needs.
		UnityUtils.SetVisible(leftButton.gameObject, false);
		UnityUtils.SetVisible(rightButton.gameObject, false);
		UnityUtils.SetVisible(middleButton.gameObject, false);
		rightButton.blinking = false;
		UnityUtils.SetVisible(pricePlate, false);
		UnityUtils.SetVisible(discountPricePlate, false);
		UnityUtils.SetVisible(unlockMessage, false);
		// Zero means no level lock. The pack scan below sets it to the unlock level of the first
		// pack that is still locked.
		int unlockLevel = 0;
		UnityUtils.SetVisible(ribbon.gameObject, false);
		saleBadge.SetContent(null);
		UnityUtils.SetVisible(priceRibbon, false);
		UnityUtils.SetVisible(timerPlate, false);
		clickPortraitHandler = Handle_NonContextPortraitClick;
		leftButton.colour = CustomButton.Colour.GREEN;
		rightButton.colour = CustomButton.Colour.GREEN;
		middleButton.colour = CustomButton.Colour.GREEN;

		DisplayScenario scenario;
		// Not-owned branch. For each hero pack ref that belongs to this hero, find the shop item
		// with the same id in the HEROES shop group. If that item's unlockLevel is above the
		// current party level, record it and stop scanning. For example, unlockLevel 10 at party
		// level 7 gives LOCKED_BY_LEVEL and the text "at Party Level 10".
		if (!state.Has(HeroesGridItem.State.OWNED_BY_PLAYER)) {
			if (_heroItem != null && _heroItem.heroRef != null) {
				foreach (HeroPackRef packRef in Reference.GetList<HeroPackRef>()) {
					if (_heroItem.heroRef.id == packRef.heroRef) {
						HeroPackShopItem packItem = null;
						ShopConfigGroup group = App.Instance().uiCtx.shopConfig.groups[(int)ShopGroupIdentifiers.HEROES];
						foreach (ShopConfigGroup.Reference reference in group.itemRefs) {
							HeroPackShopItem shopItem = reference.item as HeroPackShopItem;
							if (shopItem.id == packRef.id) {
								packItem = shopItem;
								break;
							}
						}
						if (packItem != null && packItem.unlockLevel > App.Instance().coreCtx.partyLevel) {
							unlockLevel = packItem.unlockLevel;
							break;
						}
					}
				}
				if (unlockLevel > 0) {
					scenario = DisplayScenario.LOCKED_BY_LEVEL;
				} else if (_heroItem.heroShopItem.visibility == HeroShopItem.Visibility.EVENT) {
					scenario = DisplayScenario.ON_STORE_FRONT;
				} else {
					scenario = DisplayScenario.HIREABLE_ONLY;
				}
			} else {
				// A not-owned item with no hero ref cannot be priced, so it shows nothing.
				scenario = DisplayScenario.BLOCKED;
			}
		} else if (state.Has(HeroesGridItem.State.HAS_UNSPENT_SKILLS) && !state.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS)) {
			scenario = DisplayScenario.OWNED_AND_UNSPENT;
		} else if (state.Has(HeroesGridItem.State.TRAINING_FLOW_IN_PROGRESS)) {
			if (_heroItem.trainingState == HeroesGridItem.TrainingState.TRAIN_PENDING) {
				scenario = DisplayScenario.TRAINING_PENDING;
			} else if (_heroItem.trainingState == HeroesGridItem.TrainingState.TRAIN_IN_PROGRESS || _heroItem.trainingState == HeroesGridItem.TrainingState.TRAIN_UNAVAILABLE) {
				scenario = DisplayScenario.TRAINING_IN_PROGRESS;
			} else {
				// Any other training state, including TRAIN_COMPLETE, falls here.
				scenario = DisplayScenario.TRAINING_COMPLETE;
			}
		} else {
			scenario = DisplayScenario.OWNED_ONLY;
		}
		// A missing hero ref always forces BLOCKED, whatever the flags say.
		if (_heroItem.heroRef == null) {
			scenario = DisplayScenario.BLOCKED;
		}

		switch (scenario) {
		// Hire offer: the price comes from CheapestPack. When that pack is on sale, the discount
		// plate shows the old and new prices in place of the single price plate. The strings
		// "soft" and "hard" choose which currency icons appear.
		case DisplayScenario.HIREABLE_ONLY: {
			UnityUtils.SetVisible(rightButton.gameObject, true);
			rightButton.colour = CustomButton.Colour.GREEN;
			rightButton.blinking = true;
			rightButton.SetText(Zenmetor.Localization.Strings.GetString("Hire"));
			rightButtonHandler = Handle_HireAttempt;
			HeroPackShopItem pack = CheapestPack(_heroItem.heroRef);
			UnityUtils.SetVisible(priceRibbon, true);
			UnityUtils.SetVisible(pricePlate, !pack.OnSale());
			UnityUtils.SetVisible(discountPricePlate, pack.OnSale());
			if (pack.OnSale()) {
				oldPriceText.Text = pack.OldPrice(_uiContext).ToString();
				newPriceText.Text = pack.Price(_uiContext).ToString();
				UnityUtils.SetVisible(oldSCIcon, pack.currency == "soft");
				UnityUtils.SetVisible(oldHCIcon, pack.currency == "hard");
				UnityUtils.SetVisible(newSCIcon, pack.currency == "soft");
				UnityUtils.SetVisible(newHCIcon, pack.currency == "hard");
			} else {
				priceText.Text = pack.Price(_uiContext).ToString();
				UnityUtils.SetVisible(scIcon, pack.currency == "soft");
				UnityUtils.SetVisible(hcIcon, pack.currency == "hard");
			}
			// The optional ribbon appears only when the hero ref has non-empty ribbon text;
			// TextScale then fits the text.
			if (!string.IsNullOrEmpty(_heroItem.heroRef.ribbonText)) {
				UnityUtils.SetVisible(ribbon.gameObject, true);
				ribbon.Color = _heroItem.heroRef.colourRibbon;
				ribbonText.Text = _heroItem.heroRef.ribbonText;
				ribbonScale.Scale();
			}
			clickPortraitHandler = Handle_HireAttempt;
			// The sale badge describes the pack chosen by PackWithLongestSale, which can differ
			// from the priced pack.
			saleBadge.SetHeroPackContent(PackWithLongestSale(), _uiContext);
			break;
		}
		// Both the right button and the portrait open hero info; no price plate is shown.
		case DisplayScenario.ON_STORE_FRONT: {
			UnityUtils.SetVisible(rightButton.gameObject, true);
			rightButton.colour = CustomButton.Colour.GREEN;
			rightButton.blinking = true;
			rightButton.SetText(Zenmetor.Localization.Strings.GetString("IDS_HERO_GRID_INFO_BTN"));
			rightButtonHandler = Handle_InfoAttempt;
			CheapestPack(_heroItem.heroRef);
			if (!string.IsNullOrEmpty(_heroItem.heroRef.ribbonText)) {
				UnityUtils.SetVisible(ribbon.gameObject, true);
				ribbon.Color = _heroItem.heroRef.colourRibbon;
				ribbonText.Text = _heroItem.heroRef.ribbonText;
				ribbonScale.Scale();
			}
			clickPortraitHandler = Handle_InfoAttempt;
			break;
		}
		// One middle button toggles by party membership: a black Dismiss when the hero is
		// assigned, a sea-coloured Assign when not.
		case DisplayScenario.OWNED_ONLY:
			UnityUtils.SetVisible(middleButton.gameObject, true);
			if (state.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY)) {
				middleButton.SetText(Zenmetor.Localization.Strings.GetString("Dismiss"));
				middleButtonHandler = Handle_DismissAttempt;
				middleButton.colour = CustomButton.Colour.BLACK;
				middleButton.size = CustomButton.Size.small;
			} else {
				middleButton.SetText(Zenmetor.Localization.Strings.GetString("Assign"));
				middleButtonHandler = Handle_AssignAttempt;
				middleButton.colour = CustomButton.Colour.SEA;
				middleButton.size = CustomButton.Size.small;
			}
			clickPortraitHandler = Handle_NonContextPortraitClick;
			break;
		// Spend goes on the right and Assign or Dismiss on the left; a portrait tap also leads to
		// spending.
		case DisplayScenario.OWNED_AND_UNSPENT:
			messageText.Text = Zenmetor.Localization.Strings.GetString("Spend Skill Points!");
			UnityUtils.SetVisible(rightButton.gameObject, true);
			rightButton.SetText(Zenmetor.Localization.Strings.GetString("Spend"));
			rightButtonHandler = Handle_SpendAttempt;
			UnityUtils.SetVisible(leftButton.gameObject, true);
			if (state.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY)) {
				leftButton.SetText(Zenmetor.Localization.Strings.GetString("Dismiss"));
				leftButtonHandler = Handle_DismissAttempt;
				leftButton.colour = CustomButton.Colour.BLACK;
			} else {
				leftButton.SetText(Zenmetor.Localization.Strings.GetString("Assign"));
				leftButtonHandler = Handle_AssignAttempt;
				leftButton.colour = CustomButton.Colour.SEA;
			}
			clickPortraitHandler = Handle_SpendAttempt;
			break;
		case DisplayScenario.TRAINING_PENDING:
			// A portrait tap starts training, the same as the Train button.
			messageText.Text = Zenmetor.Localization.Strings.GetString("Train Your Hero!");
			UnityUtils.SetVisible(rightButton.gameObject, true);
			rightButton.SetText(Zenmetor.Localization.Strings.GetString("Train"));
			rightButtonHandler = Handle_TrainAttempt;
			UnityUtils.SetVisible(leftButton.gameObject, true);
			if (state.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY)) {
				leftButton.SetText(Zenmetor.Localization.Strings.GetString("Dismiss"));
				leftButtonHandler = Handle_DismissAttempt;
				leftButton.colour = CustomButton.Colour.BLACK;
			} else {
				leftButton.SetText(Zenmetor.Localization.Strings.GetString("Assign"));
				leftButtonHandler = Handle_AssignAttempt;
				leftButton.colour = CustomButton.Colour.SEA;
			}
			UnityUtils.SetVisible(prevLevelPlate, true);
			prevLevelValue.Text = prevLevel.ToString();
			clickPortraitHandler = Handle_TrainAttempt;
			break;
		// The only scenario that uses the upper message anchor. Speed Up is the single button and
		// also the portrait action.
		case DisplayScenario.TRAINING_IN_PROGRESS:
			messageText.Text = Zenmetor.Localization.Strings.GetString("Hero is Training!");
			messageText.transform.position = messageUpperAnchor.position;
			UnityUtils.SetVisible(middleButton.gameObject, true);
			middleButton.SetText(Zenmetor.Localization.Strings.GetString("Speed Up"));
			middleButtonHandler = Handle_SpeedUpAttempt;
			UnityUtils.SetVisible(prevLevelPlate, true);
			prevLevelValue.Text = prevLevel.ToString();
			UnityUtils.SetVisible(timerPlate, true);
			// In progress: show the clock and fill the remaining time now. Unavailable: show the
			// unavailable icon, which Update spins each frame, with the placeholder text from
			// GlobalTimers.
			if (_heroItem.trainingState == HeroesGridItem.TrainingState.TRAIN_IN_PROGRESS) {
				UnityUtils.SetVisible(timerUnavailableIcon, false);
				UnityUtils.SetVisible(timerClockIcon, true);
				UpdateTrainingTimer();
			} else {
				UnityUtils.SetVisible(timerUnavailableIcon, true);
				UnityUtils.SetVisible(timerClockIcon, false);
				timerValue.Text = GlobalTimers.GetStringForUnavailableTime();
			}
			clickPortraitHandler = Handle_SpeedUpAttempt;
			break;
		case DisplayScenario.TRAINING_COMPLETE:
			messageText.Text = Zenmetor.Localization.Strings.GetString("Training Complete!");
			UnityUtils.SetVisible(prevLevelPlate, true);
			prevLevelValue.Text = prevLevel.ToString();
			// No buttons are shown, and the portrait click is cleared.
			clickPortraitHandler = null;
			break;
		// Every widget is already hidden by the reset. The portrait keeps the non-context click
		// handler.
		case DisplayScenario.BLOCKED:
			UnityUtils.SetVisible(rightButton.gameObject, false);
			UnityUtils.SetVisible(leftButton.gameObject, false);
			UnityUtils.SetVisible(middleButton.gameObject, false);
			break;
		// Still offers Hire at the full CheapestPack price, with no discount plate or sale badge,
		// plus the "at Party Level N" unlock message.
		case DisplayScenario.LOCKED_BY_LEVEL: {
			UnityUtils.SetVisible(priceRibbon, true);
			UnityUtils.SetVisible(rightButton.gameObject, true);
			rightButton.colour = CustomButton.Colour.GREEN;
			rightButton.SetText(Zenmetor.Localization.Strings.GetString("Hire"));
			rightButton.blinking = true;
			rightButtonHandler = Handle_HireAttempt;
			HeroPackShopItem pack = CheapestPack(_heroItem.heroRef);
			UnityUtils.SetVisible(pricePlate, true);
			priceText.Text = pack.Price(_uiContext).ToString();
			if (pack.currency == "soft") {
				UnityUtils.SetVisible(scIcon, true);
				UnityUtils.SetVisible(hcIcon, false);
			} else if (pack.currency == "hard") {
				UnityUtils.SetVisible(hcIcon, true);
				UnityUtils.SetVisible(scIcon, false);
			}
			clickPortraitHandler = Handle_HireAttempt;
			UnityUtils.SetVisible(unlockMessage, true);
			unlockPartyLevelText.Text = string.Concat(Zenmetor.Localization.Strings.GetString("at Party Level"), " ", unlockLevel.ToString());
			unlockPartyLevelTextScale.Scale();
			break;
		}
		}
	}

	/// <summary>
	/// Starts with the first matching pack, then replaces it with a cheaper pack of the same
	/// currency. A soft-currency pack also replaces a pack held in another currency, even when it
	/// costs more.
	/// </summary>
	private HeroPackShopItem CheapestPack(ClassHeroRef heroRef) {
		HeroPackRef cheapest = null;
		foreach (HeroPackRef packRef in Reference.GetList<HeroPackRef>()) {
			if (packRef.heroRef == heroRef.id) {
				if (cheapest == null) {
					cheapest = packRef;
				} else if (cheapest.currency == packRef.currency && cheapest.price > packRef.price) {
					cheapest = packRef;
				} else if (packRef.currency == "soft" && cheapest.currency != "soft") {
					cheapest = packRef;
				}
			}
		}
		// Looks up the chosen ref's id among the HEROES group items. Example: refs soft 100, hard
		// 5, then soft 80 for the same hero. Soft 100 is kept first; hard 5 is skipped because it
		// is another currency and not soft; soft 80 replaces it as cheaper in the same currency.
		// Returns null when the id is not in the group.
		ShopConfigGroup group = App.Instance().uiCtx.shopConfig.groups[(int)ShopGroupIdentifiers.HEROES];
		foreach (ShopConfigGroup.Reference reference in group.itemRefs) {
			HeroPackShopItem shopItem = reference.item as HeroPackShopItem;
			if (shopItem.id == cheapest.id) {
				return shopItem;
			}
		}
		return null;
	}

	/// <summary>
	/// Each Handle_ method passes the bound item through one public event. This is the only way
	/// actions leave the cell.
	/// </summary>
	private void Handle_HireAttempt() {
		LangUtils.InvokeEvent<HeroesGridItem>(OnHeroHireAttempt, _heroItem);
	}

	private void Handle_NonContextPortraitClick() {
		LangUtils.InvokeEvent<HeroesGridItem>(OnHeroNonContextPortraitClick, _heroItem);
	}

	private void Handle_SpendAttempt() {
		LangUtils.InvokeEvent<HeroesGridItem>(OnHeroSpendPointsClick, _heroItem);
	}

	private void Handle_AssignAttempt() {
		LangUtils.InvokeEvent<HeroesGridItem>(OnHeroAssignAttempt, _heroItem);
	}

	private void Handle_DismissAttempt() {
		LangUtils.InvokeEvent<HeroesGridItem>(OnHeroDismissAttempt, _heroItem);
	}

	private void Handle_TrainAttempt() {
		LangUtils.InvokeEvent<HeroesGridItem>(OnHeroTrainAttempt, _heroItem);
	}

	private void Handle_SpeedUpAttempt() {
		LangUtils.InvokeEvent<HeroesGridItem>(OnHeroTrainSpeedUpAttempt, _heroItem);
	}

	private void Handle_InfoAttempt() {
		LangUtils.InvokeEvent<HeroesGridItem>(OnHeroInfoAttempt, _heroItem);
	}

	/// <summary>
	/// Formats the training calculator's remaining time as days, hours, minutes and seconds. It is
	/// called from UpdateOwnStatus and from HeroesGridItem.UpdateTimeDependenceState, only while
	/// training is in progress.
	/// </summary>
	public void UpdateTrainingTimer() {
		timerValue.Text = GlobalTimers.GetStringByTimeSpan(_heroItem.trainingStateCalculator.timeLeft, GlobalTimers.TimeFormat.DD_HH_MM_SS);
	}

	/// <summary>
	/// Runs every frame. While the unavailable icon is visible, it spins about the z axis at 50
	/// degrees per second, independent of frame rate.
	/// </summary>
	public void Update() {
		if (UnityUtils.GetVisible(timerUnavailableIcon)) {
			timerUnavailableIcon.transform.Rotate(Vector3.forward, Time.deltaTime * 50f);
		}
	}

	/// <summary>
	/// Among on-sale packs for this hero, returns a rarity-0 pack as soon as one is found.
	/// Otherwise it returns the pack with the largest overrideTimeLeft. For example, with 2h and 5h
	/// left it returns the 5h pack. The search starts from TimeSpan.MinValue, so any on-sale pack
	/// beats it; with none on sale the result is null.
	/// </summary>
	private HeroPackShopItem PackWithLongestSale() {
		ShopConfigGroup group = App.Instance().uiCtx.shopConfig.groups[(int)ShopGroupIdentifiers.HEROES];
		HeroPackShopItem best = null;
		TimeSpan longest = TimeSpan.MinValue;
		foreach (ShopConfigGroup.Reference reference in group.itemRefs) {
			HeroPackShopItem shopItem = reference.item as HeroPackShopItem;
			HeroPackRef packRef = Reference.Get<HeroPackRef>(shopItem.id);
			if (shopItem.OnSale() && packRef.heroRef == _heroItem.heroRef.id) {
				if (packRef.rarity == 0) {
					return shopItem;
				}
				TimeSpan timeLeft = shopItem.overrideTimeLeft;
				if (timeLeft > longest) {
					longest = timeLeft;
					best = shopItem;
				}
			}
		}
		return best;
	}

	/// <summary>
	/// Returns this hero's pack with the highest positive Sale value. Because biggest starts at 0,
	/// packs with no sale are never chosen, and on a tie the earlier pack is kept.
	/// </summary>
	private ShopConfigItem PackWithBigestSale() {
		ShopConfigGroup group = App.Instance().uiCtx.shopConfig.groups[(int)ShopGroupIdentifiers.HEROES];
		HeroPackShopItem best = null;
		int biggest = 0;
		foreach (ShopConfigGroup.Reference reference in group.itemRefs) {
			HeroPackShopItem shopItem = reference.item as HeroPackShopItem;
			HeroPackRef packRef = Reference.Get<HeroPackRef>(shopItem.id);
			if (shopItem.Sale(_uiContext) > biggest && packRef.heroRef == _heroItem.heroRef.id) {
				biggest = shopItem.Sale(_uiContext);
				best = shopItem;
			}
		}
		return best;
	}
}

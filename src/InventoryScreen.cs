/*
 * Shows the player's inventory and tracks how many items are flagged new, showing that count on
 * the shared background's screen button and on each hero's button. Choosing a hero clears the new
 * flag on items that hero can equip, saves, and recounts. In tutorial mode, StartUp begins a
 * two-step guide: a finger and tip point at the first item's button, and pressing it leads to a
 * second finger and tip on the preview button. The three fields hold the first step's button,
 * finger and tip so their handlers can be unsubscribed later.
 */
using UnityEngine;
using Zenmetor.QuestSystem;

public class InventoryScreen : UIItemsScreen
{
	public InventoryScreen(UIContext context) : base(context) {}

	ButtonProcessor _equipTutorialButton;
	ActionTutorialFinger _equipTutorialFinger;
	ShowTipAction _equipTutorialTip;

	/// <summary>
	/// With no stored button there is nothing to undo. Otherwise the three handlers come off the
	/// stored button and all three fields are cleared together.
	/// </summary>
	void RemoveEquipTutorialHandlers() {
		if (_equipTutorialButton == null) {
			return;
		}
		_equipTutorialButton.OnButtonPressed -= _equipTutorialFinger.Terminate;
		_equipTutorialButton.OnButtonPressed -= _equipTutorialTip.Terminate;
		_equipTutorialButton.OnButtonPressed -= UpgradeTutorialStep;
		_equipTutorialButton = null;
		_equipTutorialFinger = null;
		_equipTutorialTip = null;
	}


	public override void Init (Transform uiCamera)
	{
		base.Init (uiCamera);
		_screenGui.Init(_context.app.coreCtx, _context, ItemsList.ContentType.INVENTORY);
		UpdateItemsCounters();
	}

	/// <summary>
	/// Resets every counter, then recounts from scratch. For example, with two new items where hero
	/// A can equip one and hero B can equip both, the screen button shows 2, A's button 1 and B's
	/// button 2.
	/// </summary>
	public void UpdateItemsCounters() {
		// Without a shared background there are no buttons to update, so the method does nothing.
		if (_context.sharedBackground == null) {
			return;
		}

		_context.sharedBackground.SetScreenButtonValue(Name(), 0);
		foreach (var hero in _context.app.coreCtx.heroes) {
			_context.sharedBackground.heroesButton.GetHeroElement(hero).ResetCounter();
		}

		var newItemsCount = 0;
		foreach (var item in _context.app.coreCtx.itemsInIventory) {
			if (item.isNew) {
				++newItemsCount;
				foreach (var hero in _context.app.coreCtx.heroes) {
					if (hero.CanEquipItem(item)) {
						_context.sharedBackground.heroesButton.GetHeroElement(hero).IncreaseCounter();
					}
				}
			}
		}
		_context.sharedBackground.SetScreenButtonValue(Name(), newItemsCount);
	}


	public override void SetCurrentHero(Hero hero) {
		base.SetCurrentHero(hero);
		// A null hero clears the new flag on every item. A real hero clears it only on items that
		// hero can equip, so the others stay counted as new.
		if (hero == null) {
			foreach (var item in _context.app.coreCtx.itemsInIventory) {
				item.isNew = false;
			}
		} else {
			foreach (var item in _context.app.coreCtx.itemsInIventory) {
				if (hero.CanEquipItem(item)) {
					item.isNew = false;
				}
			}
			_screenGui.SelectRecommendedItem();
		}
		// The change to the new flags is recorded by flagging the core save data.
		_context.app.saveFlags.Set(SaveManager.SaveType.Core);

		UpdateItemsCounters();
	}

	public override void StartUp ()
	{
		base.StartUp();
		_screenGui.SetContentType(ItemsList.ContentType.INVENTORY);
			_screenGui.SelectRecommendedItem();
		// The tutorial step is queued to run one frame after StartUp rather than inside it.
		if (_context.app.coreCtx.isTutorial) {
			var sequence = new ActionSequence(
				new ActionWait1Frame(),
				new ActionCall(()=> EquipTutorialStep() )
			);
			sequence.Start();
		}
	}

	protected override string PrefabName() { return "InventoryScreen"; }
	
	public override string Name() { return "Inventory"; }

	protected override string GetLocalizationName() 
	{
		return Zenmetor.Localization.Strings.GetString("Inventory");
	}

	/// <summary>
	/// Targets the bottom button of the first list element and locks the UI until that button is
	/// clicked. The click ends the finger and the tip, then moves on to UpgradeTutorialStep.
	/// </summary>
	void EquipTutorialStep() {
		
		var button = _screenGui.itemsList.scrollList.GetItem(0).gameObject.GetComponentInChildren<ItemStoreElement>().buttonsPlate.bottomButtonPlaceholder;
		var buttonProcessor = button.GetComponentInChildren<ButtonProcessor>();
		buttonProcessor.SetUILockUntilClick();
		
		var fingerParams = new ActionTutorialFinger.Params(
			_context.app.uiCamera, 
			buttonProcessor.transform.position);
		
		
		var fingerAction = new ActionTutorialFinger(_context.app, fingerParams);
		
		var tipProfile = new ShowTipAction.Profile(_context.app.uiCamera, ShowTipAction.Profile.Behaviour.HIDE_BY_TOUCH);
		tipProfile.title = Zenmetor.Localization.Strings.GetString("TutorialEquipBow_title");
		tipProfile.description = Zenmetor.Localization.Strings.GetString("TutorialEquipBow_description");
		var tipAction = new ShowTipAction(_context.app, tipProfile);
		
		// Clears any handlers left by an earlier run, so StartUp running again does not stack
		// subscriptions on a button.
		RemoveEquipTutorialHandlers();
		buttonProcessor.OnButtonPressed +=  fingerAction.Terminate;
		buttonProcessor.OnButtonPressed +=  tipAction.Terminate;
		fingerAction.Start();
		tipAction.Start();	
		buttonProcessor.OnButtonPressed += UpgradeTutorialStep;
		_equipTutorialButton = buttonProcessor;
		_equipTutorialFinger = fingerAction;
		_equipTutorialTip = tipAction;
	}

	/// <summary>
	/// Unsubscribes first, so the equip step fires only once, and logs the tutorial event before
	/// pointing at the preview button.
	/// </summary>
	void UpgradeTutorialStep() {
		RemoveEquipTutorialHandlers();
		GameAnalytics.Log_TUTORIAL_ACTION(Tutorial.TutorialEvent._13_EQUIP);
		var button = _screenGui.slotsContainer.itemPreview.buttonPlaceholder.GetComponentInChildren<ButtonProcessor>();
		button.SetUILockUntilClick();
		
		var fingerParams = new ActionTutorialFinger.Params(
			_context.app.uiCamera, 
			button.transform.position);
		
		var fingerAction = new ActionTutorialFinger(_context.app, fingerParams);
		var tipProfile = new ShowTipAction.Profile(_context.app.uiCamera, ShowTipAction.Profile.Behaviour.HIDE_BY_TOUCH);
		tipProfile.title = Zenmetor.Localization.Strings.GetString("TutorialUpgradeBow_title");
		tipProfile.description = Zenmetor.Localization.Strings.GetString("TutorialUpgradeBow_description");
		tipProfile.align = TipWindow.Align.TOP;
		var tipAction = new ShowTipAction(_context.app, tipProfile);
		
		// The time scale is captured now, forced to 1 for the 2-second delay, and then restored to
		// the captured value before the finger appears. This button's handlers are not stored, so
		// RemoveEquipTutorialHandlers never removes them.
		float currentTimeScale = Time.timeScale;
		var sequence = new ActionSequence(
			new ActionCall(() => {Time.timeScale = 1; }),
			new ActionDelaySec(2.0f),
			new ActionCall(() => {Time.timeScale = currentTimeScale; }),
			fingerAction);
		
		button.OnButtonPressed += sequence.Terminate;
		button.OnButtonPressed += tipAction.Terminate;
		sequence.Start();
		tipAction.Start();	
	}	
}

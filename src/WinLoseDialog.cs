/*
 * Shows the end-of-battle dialog. It takes the battle result, builds the reward views, four hero
 * XP portraits and the button layout, and queues every reveal step in one ActionSequence that
 * starts only at the end of Initialize. The player's choice reaches the caller as a Result through
 * the handler given to ShowDialog. On defeat, leaving or restarting first asks for confirmation,
 * and revive charges hard money. _victory and _eventsMission are set once in Initialize and then
 * steer the button handlers, FinishDialog and the challenge window. The nested GameAction classes
 * are the animation steps that the sequence runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.RuntimeDataProtection;

public class WinLoseDialog : AbstractClosableButtonsDialog
{
	/// <summary>
	/// Outcome passed to the caller's result handler; the dialog itself only closes and leaves the
	/// follow-up to the caller.
	/// </summary>
	public enum Result
	{
		Close,
		Revive,
		Restart,
		GoToStore,
		BackToMap,
		GoToHeroes,
		GoToInventory,
		GoToPreviewHeroPack,
		GoToEvents
	}

	public Transform winTitle;
	public Transform loseTitle;
	public SpriteText titleText;
	public SpriteText statisticsLabel;
	public SpriteText rewardText;
	public SpriteText revivePrice;
	public UISpritesAlligner heroesAlligner;
	public RewardItemsScrollList rewardsList;
	public GameObject backgroundObject;
	public GameObject titleObject;
	public GameObject modalOverlayObject;
	public GameObject topModalOverlayObject;
	public GameObject partyHeroesObject;
	public GameObject rewardItemsObject;
	public GameObject backgroundElements;
	public UIAnimationCurves curvesRightButtonGlow;
	public GameObject softMoneyIcon;
	public GameObject hardMoneyIcon;
	/// <summary>
	/// True when percentComplete is at least 100: 100 gives victory, while 99 gives a defeat whose
	/// title reads "99% Complete" on a mission.
	/// </summary>
	private bool _victory;
	private Action<Result> _resultHandler;
	/// <summary>
	/// Taken from the hero result whose hero id is "PREVIEW"; if more than one slot matches, the
	/// last slot visited (-4 side) wins.
	/// </summary>
	private ClassHeroRef _specialDiscountHero = null;
	/// <summary>
	/// Set when any currency reward is an event currency or event points; it changes button titles,
	/// the close result and whether the challenge window appears.
	/// </summary>
	private bool _eventsMission = false;
	/// <summary>
	/// Starts at the configured soft challenge reward and drops to 0 once a challenge is made, so
	/// later player dialogs are opened with 0.
	/// </summary>
	private Encrypted<int> _challengeReward;
	
	private ChallengeSideWindow _challengeWindow;
	/// <summary>
	/// Non-null while a players dialog is open, which keeps a second press of the challenge button
	/// from opening another.
	/// </summary>
	private ChallengesPlayersDialog _challengeDialog;
	
	protected override string GetPrefabName() {return "WinLoseDialog";}

	public bool victory {get {return _victory;}}

	/// <summary>
	/// Loads the prefab by name and casts it; Initialize must follow at once because it wires the
	/// close button and starts the reveal sequence.
	/// </summary>
	public static WinLoseDialog ShowDialog(CoreContext coreContext, bool isMission, int percentComplete, Dictionary<int, HeroBattleResult> heroesResults, List<string> itemsRewards, Dictionary<string, int> currencyRewards, int moneySoftReward, int moneyHardReward, Action<Result> resultHandler)
	{
		WinLoseDialog dialog = AbstractDialog.ShowDialog(coreContext.app, "WinLoseDialog") as WinLoseDialog;
		dialog.Initialize(isMission, percentComplete, heroesResults, itemsRewards, currencyRewards, moneySoftReward, moneyHardReward, resultHandler);
		return dialog;
	}

	void Initialize(bool isMission, int percentComplete, Dictionary<int, HeroBattleResult> heroesResults, List<string> itemsRewards, Dictionary<string, int> currencyRewards, int moneySoftReward, int moneyHardReward, Action<Result> resultHandler)
	{
		// The close button only reports a result through FinishDialog and does not call
		// CloseDialog itself.
		closeButton.OnButtonPressed += FinishDialog;

		_resultHandler = resultHandler;
		_victory = (percentComplete >= 100);
		_challengeReward = _app.conf.events.challengeRewardSoft;
		
		// The dialog starts hidden, and the queued steps below make each part visible in turn.
		UnityUtils.SetVisible(gameObject, false);
		rewardsList.scrollList.gameObject.layer = UIContext.UI_LAYER_ID;
		// Nothing added to seq runs until seq.Start() at the end, so all views are created and
		// laid out before any animation begins.
		ActionSequence seq = new ActionSequence();
		// The top overlay stays visible for the whole reveal and is hidden by the step queued just
		// before the tutorial and discount checks.
		seq.Add(new Action_GenericSetVisible(topModalOverlayObject, true));
		seq.Add(new ActionWait1Frame());
		seq.Add(new ActionAccord(new Action_GenericCurves(modalOverlayObject, false, true), new Action_GenericCurves(backgroundObject, false, true)));
		seq.Add(new Action_GenericSetVisible(backgroundElements, true));
		seq.Add(new Action_AnimateTopRibbon(this));

		seq.Add(new Action_GenericCurves(rewardItemsObject, false, true));

		if (moneySoftReward > 0)
		{
			// Each reward queues a scroll to its slot and then a fade-in. The index passed is the
			// list count before AddItem, which is the new item's own index: with two items already
			// listed it is 2, the third item.
			GameObject reward = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ReferenceView");
			reward.GetComponent<ReferenceView>().SetMoney(false, moneySoftReward);
			seq.Add(new Action_AnimateScrollListTo(_app, rewardsList.scrollList, rewardsList.scrollList.Count));
			seq.Add(new Action_AnimateRewardObject(reward));
			rewardsList.AddItem(reward);
		}
		
		if (moneyHardReward > 0)
		{
			GameObject reward = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ReferenceView");
			reward.GetComponent<ReferenceView>().SetMoney(true, moneyHardReward);
			seq.Add(new Action_AnimateScrollListTo(_app, rewardsList.scrollList, rewardsList.scrollList.Count));
			seq.Add(new Action_AnimateRewardObject(reward));
			rewardsList.AddItem(reward);
		}		
		
		_eventsMission = false;
		
		foreach (KeyValuePair<string, int> pair in currencyRewards)
		{
			// An unknown id gives null, which fails both checks below, so that currency is neither
			// shown nor counted for the events flag.
			BaseCurrencyRef baseCurrencyRef = Reference.Find<BaseCurrencyRef>(pair.Key);
			
			// Event point currencies are left out of the reward list; their amounts reach the
			// challenge window through currencyRewards instead. An event currency or event points
			// mark this as an events mission, which changes the buttons and the close result.
			if (baseCurrencyRef != null && !(baseCurrencyRef is EventPointCurrencyRef))
			{	
				GameObject reward = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "CurrencyViewSimple");
				CurrencyViewSimple currencyView = reward.GetComponent<CurrencyViewSimple>();
				currencyView.SetCurrency(baseCurrencyRef, pair.Value);
				seq.Add(new Action_AnimateScrollListTo(_app, rewardsList.scrollList, rewardsList.scrollList.Count));
				seq.Add(new Action_AnimateRewardObject(reward));
				rewardsList.AddItem(reward);
			}
			
			if (baseCurrencyRef is EventCurrencyRef || baseCurrencyRef is EventPointCurrencyRef)
			{
				_eventsMission = true;
			}
		}
		
		
		foreach (string itemId in itemsRewards)
		{
			GameObject itemGO = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
			ItemView itemView = itemGO.GetComponent<ItemView>();
			itemView.SetIItemRef(Reference.GetIItemRef(itemId), _app.uiCtx);
			seq.Add(new Action_AnimateScrollListTo(_app, rewardsList.scrollList, rewardsList.scrollList.Count));
			seq.Add(new Action_AnimateRewardObject(itemGO));
			rewardsList.AddItem(itemGO);
		}

		// Lining up after every item is added fixes their positions before any queued scroll step
		// measures widths.
		rewardsList.LineUpItems();

		if (isMission)
			statisticsLabel.Text = Strings.GetString("Mission Statistics");
		else
			statisticsLabel.Text = Strings.GetString("Battle Statistics");

		seq.Add(new Action_GenericCurves(partyHeroesObject, false, true));

		// All four portrait sequences run together inside this accord. Death and XP animations go
		// into deathBellsSequence, which runs afterwards one step at a time.
		ActionAccord heroPortraitsActions = new ActionAccord();
		seq.Add(heroPortraitsActions);

		ActionSequence deathBellsSequence = new ActionSequence();
		seq.Add(deathBellsSequence);
		bool animateTrainingGlow = false;
		
		// The right-button glow is reset to its start here and is played only if a hero needs
		// training, after the buttons appear.
		curvesRightButtonGlow.CollectElements();
		curvesRightButtonGlow.SetRelativeTime(0f);

		// Hero slots are keyed -1 to -4, so four portraits are always built; a key missing from
		// heroesResults gives an empty portrait.
		for (int i = -1; i >= -4; i--)
		{
			GameObject portraitGO = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroXpPortrait");
			HeroXpPortrait portrait = portraitGO.GetComponent<HeroXpPortrait>();
			ActionSequence portraitSeq = new ActionSequence();
			// A random delay of 0 to 0.35 seconds staggers the portraits instead of showing all
			// four at once.
			portraitSeq.Add(new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0f, 0.35f)));
			portraitSeq.Add(new HeroXpPortrait.Action_AnimatePortraitAppear(portrait));
			
			HeroBattleResult r;
			if (heroesResults.TryGetValue(i, out r))
			{
				ClassHeroRef heroRef = r.hero.GetReference();
				portrait.SetContent(_app, heroRef, r);

				if (r.dead)
				{
					deathBellsSequence.Add(new HeroXpPortrait.Action_AnimateDeath(portrait));
				}
				else if (r.oldTrainingState != Hero.TrainingState.NEED && !r.oldMaximumLevel)//alive
				{
					portraitSeq.Add(new HeroXpPortrait.Action_AnimateXpAppear(portrait, r));
					deathBellsSequence.Add(new HeroXpPortrait.Action_AnimateXpFill(_app, portrait, r));

					// if after xp filling the hero is complete
					if (r.newTrainingState == Hero.TrainingState.NEED)
					{
						deathBellsSequence.Add(new HeroXpPortrait.Action_AnimateXpComplete(_app, portrait));
						deathBellsSequence.Add(new HeroXpPortrait.Action_AnimateXpProgressDisappear(portrait));
						deathBellsSequence.Add(new HeroXpPortrait.Action_AnimateTrainingAvailable(portrait, r));
					}
				}
				
				// Dead heroes count as well: any hero that needs training before or after the
				// battle turns the glow on, and it stays on once set.
				if (!animateTrainingGlow)
				{
					animateTrainingGlow = r.oldTrainingState == Hero.TrainingState.NEED || r.newTrainingState == Hero.TrainingState.NEED;
				}

				if (r.hero.id == "PREVIEW")
				{
					_specialDiscountHero = heroRef;
				}
			}
			else
			{
				// set explicitly to null for empty heroes
				portrait.SetContent(_app, null, null);
			}
			heroesAlligner.AddSprite(portraitGO.GetComponent<PackedSprite>());

			heroPortraitsActions.Add(portraitSeq);
		}

		// buttons[0] acts as the store button, or as "Back to Missions" on events missions. On an
		// events victory, buttons[1] and buttons[2] are hidden.
		if (_eventsMission)
		{
			buttons[0].buttonTitle = Strings.GetString("Back to Missions");
			if (_victory)
			{
				HeadHunterDialog.showAlphaAnimation = true;
				UnityUtils.SetVisible(buttons[1].gameObject, false);
				UnityUtils.SetVisible(buttons[2].gameObject, false);
			}
		}
		else
		{
			buttons[0].buttonTitle = Strings.GetString("Store");
		}
		buttons[1].buttonTitle = Strings.GetString("Inventory");

		if (_victory)
		{
			buttons[2].buttonTitle = Strings.GetString("Heroes");
			UnityUtils.SetVisible(buttons[0].gameObject, true);
			
			// On events missions showOnStart is false, so buttons[2] stays hidden while its curve
			// plays.
			ActionSequence rightSeq = new ActionSequence(
				new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.15f, 0.35f)),
				new Action_GenericCurves(buttons[2].gameObject, false, !_eventsMission)
				);
			
			// The close button and buttons[0] appear together while buttons[1] and buttons[2]
			// follow after their own random delays. buttons[0] is sampled at creation so it holds
			// its first-frame state until its turn.
			seq.Add(
			new ActionAccord(
				new Action_GenericCurves(closeButton.gameObject, false, true),
				new Action_GenericCurves(buttons[0].gameObject, true, false),
				new ActionSequence(
					new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.15f, 0.35f)),
					new Action_GenericCurves(buttons[1].gameObject, false, !_eventsMission)
					),
				rightSeq
				)
			);
			// Queued after the button accord, so the glow starts only once the buttons have
			// appeared.
			if (animateTrainingGlow)
			{
				seq.Add(new Action_CallCompleteOnTerminate(delegate
				{
					curvesRightButtonGlow.Play();
				}));
			}

			titleText.Text = Strings.GetString("Mission Accomplished!");
			rewardText.Text = Strings.GetString("Your Rewards");
		}
		else
		{
			// The defeat layout turns buttons[2] into Restart and shows buttons[3], the revive
			// button, with its hard price.
			buttons[2].buttonTitle = Strings.GetString("Restart");
			UnityUtils.SetVisible(buttons[3].gameObject, true);

			seq.Add(
			new ActionAccord(
				new ActionSequence(
					new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.15f, 0.35f)),
					new Action_GenericCurves(buttons[1].gameObject, false, true)
					),
				new ActionSequence(
					new CraftingDialog.Action_RealtimeDelay(_app, UnityEngine.Random.Range(0.15f, 0.35f)),
					new Action_GenericCurves(buttons[2].gameObject, false, true)
					),
				new Action_GenericCurves(buttons[3].gameObject, true, false),
				new Action_GenericCurves(closeButton.gameObject, false, true)
				)
			);
			
			if (isMission)
				titleText.Text = percentComplete + "% " + Strings.GetString("Complete");
			else
				titleText.Text = Strings.GetString("Defeat!");

			rewardText.Text = Strings.GetString("You will lose this items");

			int price = _app.dungeonCtx.GetPartyReviveHardPriceForCurrentBattle();
			MonoUtils.MoneyIcon("hard", softMoneyIcon, hardMoneyIcon);
			revivePrice.Text = price.ToString();
			// Centres the price text around x = 40: a text 30 wide is placed at x = 25.
			float textPositionX = 40f - revivePrice.TotalWidth / 2f;
			Vector3 goPos = revivePrice.transform.localPosition;
			revivePrice.transform.localPosition = new Vector3(textPositionX, goPos.y, goPos.z);
		}
		
		// During tutorial stage 4, the UI is locked until buttons[1] is clicked.
		if(_app.coreCtx.tutorial != null && _app.coreCtx.tutorial.stageCompleted == Tutorial.Stage.STAGE_4_DUNGEON) {
			seq.Add(new ActionCall(delegate {ButtonProcessor.SetUILockUntilClick(new List<ButtonProcessor>{buttons[1].GetComponent<ButtonProcessor>()}); }  ));
		}
		
		seq.Add(new Action_GenericSetVisible(topModalOverlayObject, false));
		
		if(_app.coreCtx.tutorial != null && _app.coreCtx.tutorial.stageCompleted == Tutorial.Stage.STAGE_4_DUNGEON) {
			// A pointing finger over buttons[1]; pressing that button terminates the finger action
			// so the sequence can go on.
			ActionTutorialFinger.Params fingerPar = new ActionTutorialFinger.Params(_app.uiCamera, buttons[1].transform.position);
			fingerPar.autoHide = true;
			fingerPar.zShift = -90f;
			ActionTutorialFinger fingerAction = new ActionTutorialFinger(_app, fingerPar);
			buttons[1].GetComponent<ButtonProcessor>().OnButtonPressed += fingerAction.Terminate;
			seq.Add(fingerAction);
		}
		// These checks run only after the reveal has finished, so the discount dialog and
		// challenge window open over the completed dialog.
		seq.Add(new ActionCall(delegate { CheckAndShowHeroDiscountDialog(); }  ));
		seq.Add(new ActionCall(delegate { CheckAndShowChallengeWindow(currencyRewards); }  ));
		seq.Start();
	}
	
	/// <summary>
	/// Escape is ignored during the tutorial and while a leave/stay confirmation or the discount
	/// pack dialog is open. Otherwise it closes the dialog and reports the same result as the close
	/// button.
	/// </summary>
	void Update()
	{
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (_app.coreCtx.isTutorial == false)
                {
                    if (!_app.stayOrLeaveDialogShown && !_app.onDiscountHeroPackDialog)
                    {
                        CloseDialog();
                        FinishDialog();
                    }
                }
            }
	}
	
	/// <summary>
	/// Runs only for a won events mission on a platform with challenge support and an active event.
	/// The event type selects which points currency is read, and any other type leaves both values
	/// at 0.
	/// </summary>
	private void CheckAndShowChallengeWindow(Dictionary<string, int> currencyRewards)
	{
		if (_app.socialHandler.ChallengesSupported(_app) && _eventsMission && _victory)
		{
			if (_app.coreCtx.gameEventManager.currentEvent != null)
			{
				int userPoints = 0;
				int epToAdd = 0;
				switch (_app.coreCtx.gameEventManager.currentEvent.type)
				{
				case GameEventType.DUNGEON_KEEPER:
					userPoints = _app.coreCtx.player.GetCurrency("currency_ev_points_1");
					// epToAdd is the amount of this battle's reward in that currency, or 0 if the
					// battle gave none.
					epToAdd = 
						currencyRewards.ContainsKey("currency_ev_points_1") ?
						currencyRewards["currency_ev_points_1"] :
						0;
					break;
				case GameEventType.HEADHUNTER:
					userPoints = _app.coreCtx.player.GetCurrency("currency_ev_points_2");
					epToAdd = 
						currencyRewards.ContainsKey("currency_ev_points_2") ?
						currencyRewards["currency_ev_points_2"] :
						0;
					break;
				}
				
				_challengeWindow = ChallengeSideWindow.ShowChallengeSideWindow(
					userPoints, epToAdd, _app.conf.events.challengeRewardSoft);
				_challengeWindow.OnChallengeButtonPressed += Handle_ChallengeButtonPressed;
			}
		}
	}
	
	/// <summary>
	/// After a challenge is made the reward is zeroed and hidden, and this handler unsubscribes so
	/// a later dialog does not re-trigger it.
	/// </summary>
	private void Handle_Challenge(ChallengesPlayersDialog dialog)
	{
		dialog.OnChallenge -= Handle_Challenge;
		_challengeReward = 0;
		_challengeWindow.HideReward();
	}
	
	private void Handle_ChallengeDialogClosed()
	{
		// Plays the side window's appear animation with 1, the reverse of the -1 used when the
		// players dialog opened, bringing the window back.
		_challengeWindow.appearAnimation.Play(1);
		_challengeDialog = null;
	}
	
	private void Handle_ChallengeButtonPressed()
	{
		// Requires an internet connection. The players dialog may come back null, in which case no
		// handlers are attached and the side window stays put.
		if (_app.CheckInternetConnection(true))
		{
			if(_challengeDialog == null)
			{
				_challengeDialog = ChallengesPlayersDialog.ShowPlayersDialog(
					_app,
					_app.coreCtx.gameEventManager.currentEvent.type,
					(int)_challengeReward);
				if (_challengeDialog != null)
				{
					_challengeDialog.OnChallenge += Handle_Challenge;
					_challengeDialog.OnDialogClosed += Handle_ChallengeDialogClosed;
					_challengeWindow.appearAnimation.Play(-1);
				}	
			}
		}
	}

	/// <summary>
	/// Only after a victory. Setting onDiscountHeroPackDialog also blocks Escape in Update while
	/// the pack dialog is up.
	/// </summary>
	void CheckAndShowHeroDiscountDialog()
	{
		if (_specialDiscountHero != null && _victory)
		{
			_app.onDiscountHeroPackDialog = true;
			_app.inCombat = false;
			DiscountHeroPackDialog.ShowDialog(_app, _specialDiscountHero, this);
		}
	}
	
	protected override void OnButtonPressed(string buttonID)
	{
		// Listeners of ButtonPressed hear every button id first, including ones this dialog does
		// not handle.
		LangUtils.InvokeEvent(ButtonPressed, buttonID);

		// On victory each button leaves combat and closes at once. MiddleBtn goes to events
		// instead of the store on events missions.
		if (_victory)
		{
			_app.inCombat = false;
			if (buttonID == "LeftBtn")
			{
				LangUtils.InvokeEvent(_resultHandler, Result.GoToInventory);
				CloseDialog();
			}
			else if (buttonID == "MiddleBtn")
			{
				if (_eventsMission)
				{
					LangUtils.InvokeEvent(_resultHandler, Result.GoToEvents);
					CloseDialog();
				}
				else
				{
					LangUtils.InvokeEvent(_resultHandler, Result.GoToStore);
					CloseDialog();
				}
			}
			else if (buttonID == "RightBtn")
			{
				LangUtils.InvokeEvent(_resultHandler, Result.GoToHeroes);
				CloseDialog();
			}
		}
		else
		{			
			// On defeat, leaving or restarting first asks for confirmation. stayOrLeaveDialogShown
			// blocks Escape until the answer handler clears it.
			if (buttonID == "LeftBtn")
			{
				List<DialogButtonData> btnData = new List<DialogButtonData>();
				btnData.Add(new DialogButtonData("leave", Strings.GetString("Leave Now"), CustomButton.Colour.SEA, CustomButton.Size.wide));
				btnData.Add(new DialogButtonData("stay", Strings.GetString("Stay"), CustomButton.Colour.GREEN, CustomButton.Size.wide));

				StandardDialog dlg = StandardDialog.ShowDialog(_app, btnData, Strings.GetString("Are you sure?"),
				Strings.GetString("If you leave now, you will lose all of the items and coins you've collected!"),
				showCloseButton: false);
				dlg.ButtonPressed += Handle_InventoryLeaveStay;
				_app.stayOrLeaveDialogShown = true;
			}
			else if (buttonID == "RightBtn")
			{
				List<DialogButtonData> btnData = new List<DialogButtonData>();
				btnData.Add(new DialogButtonData("restart", Strings.GetString("Restart"), CustomButton.Colour.SEA, CustomButton.Size.wide));
				btnData.Add(new DialogButtonData("back", Strings.GetString("Back"), CustomButton.Colour.GREEN, CustomButton.Size.wide));

				StandardDialog dlg = StandardDialog.ShowDialog(_app, btnData, Strings.GetString("Are you sure?"),
				Strings.GetString("If you leave now, you will lose all of the items and coins you've collected!"),
				showCloseButton: false);
				dlg.ButtonPressed += Handle_RestartLeaveStay;
				_app.stayOrLeaveDialogShown = true;
			}
			else if (buttonID == "ReviveNow")
			{
				// The price is read again at press time. The revive happens only when CanBuyDialog
				// returns true, and in that case a core save is flagged and the revive is logged
				// before Revive is reported.
				int price = _app.dungeonCtx.GetPartyReviveHardPriceForCurrentBattle();

				if(StandardDialog.CanBuyDialog(_app, true, price, "Revive Price")) {
					_app.saveFlags.Set(SaveManager.SaveType.Core);

					_app.dungeonCtx.RevivePerformed();
					GameAnalytics.Log_DUNGEON_REVIVE_USED(_app.dungeonCtx, price, "hard");
					LangUtils.InvokeEvent(_resultHandler, Result.Revive);
					CloseDialog();
				}
			}
		}
	}

	/// <summary>
	/// Reports without closing. An events victory sends the player back to events, and every other
	/// case reports Close.
	/// </summary>
	void FinishDialog()
	{
		if (_eventsMission && _victory)
		{
			LangUtils.InvokeEvent(_resultHandler, Result.GoToEvents);			
		}
		else
		{
			LangUtils.InvokeEvent(_resultHandler, Result.Close);
		}
	}
	
	/// <summary>
	/// Any answer other than "leave" keeps the dialog open. The flag is cleared in both cases.
	/// </summary>
	void Handle_InventoryLeaveStay(string buttonID)
	{
		if (buttonID == "leave")
		{
			_app.inCombat = false;
			LangUtils.InvokeEvent(_resultHandler, Result.GoToInventory);
			CloseDialog();
		}
		
		_app.stayOrLeaveDialogShown = false;
	}
	
	void Handle_RestartLeaveStay(string buttonID)
	{
		if (buttonID == "restart")
		{
			_app.inCombat = false;
			LangUtils.InvokeEvent(_resultHandler, Result.Restart);
			CloseDialog();
		}
		
		_app.stayOrLeaveDialogShown = false;
	}
	
	/// <summary>
	/// Drops the challenge references before the base close, so no later handler is left holding
	/// this dialog's window.
	/// </summary>
	public override void CloseDialog()
	{
		_challengeDialog = null;
		_challengeWindow = null;
		base.CloseDialog();
	}
	
	/// <summary>
	/// Shows the win or lose title to match the result, plays the title curves, and finishes the
	/// step only when those curves report completion.
	/// </summary>
	class Action_AnimateTopRibbon : GameAction
	{
		WinLoseDialog _dialog;
		UIAnimationCurves _curves;
		
		public Action_AnimateTopRibbon (WinLoseDialog dialog)
		{
			_dialog = dialog;
		}
		
		public override void Start ()
		{
			base.Start();
			
			if (_dialog.victory)
			{
				UnityUtils.SetVisible(_dialog.winTitle.gameObject, true);
			}
			else
			{
				UnityUtils.SetVisible(_dialog.loseTitle.gameObject, true);
			}
			
			UnityUtils.SetVisible(_dialog.titleText.gameObject, true);
			
			_curves = _dialog.titleObject.GetComponent<UIAnimationCurves>();
			// The handler unsubscribes itself in OnFinished, so a later replay of these curves
			// does not finish this action twice.
			_curves.OnFinish += OnFinished;
			_curves.Play();
		}
		
		void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			Finish();
		}
	}

	class Action_GenericSetVisible : GameAction
	{
		protected bool _visible;
		protected GameObject _targetObject;
		
		public Action_GenericSetVisible (GameObject targetObject, bool visible)
		{
			_targetObject = targetObject;
			_visible = visible;
		}
		
		public override void Start ()
		{
			base.Start();
			UnityUtils.SetVisible(_targetObject, _visible);
			Finish();
		}
	}

	/// <summary>
	/// With sampleOnCreate, the curves are sampled at time 0 when the action is built, so the
	/// object shows its start state while it waits its turn. Otherwise elements are collected only
	/// at Start. showOnStart makes the object visible just before playing.
	/// </summary>
	class Action_GenericCurves: GameAction
	{
		protected UIAnimationCurves _curves;
		protected bool _sampleOnCreate, _showOnStart;
		
		public Action_GenericCurves (GameObject curvedObject, bool sampleOnCreate, bool showOnStart)
		{
			_curves = curvedObject.GetComponent<UIAnimationCurves>();
			_sampleOnCreate = sampleOnCreate;
			_showOnStart = showOnStart;
			
			if (sampleOnCreate)
			{
				_curves.CollectElements();
				_curves.Sample(0f);
			}
		}
		
		public override void Start ()
		{
			base.Start();
			
			if (_showOnStart)
				UnityUtils.SetVisible(_curves.gameObject, true);
				
			if (!_sampleOnCreate)
				_curves.CollectElements();
			
			_curves.OnFinish += OnFinished;
			_curves.Play();
		}
		
		protected void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			Finish();
		}
	}

	/// <summary>
	/// Scrolls the reward list so the item at _index comes into view. The scroll position is a
	/// fraction of the scrollable width, and the scroll moves at 600 width units per second.
	/// </summary>
	class Action_AnimateScrollListTo : CraftingDialog.Action_Updatable
	{
		private UIScrollList _list;
		private float _positionEnd;
		private float _positionStart;
		private float _duration;
		private int _index;
		
		public Action_AnimateScrollListTo (App app, UIScrollList list, int index) : base (app)
		{
			_list = list;
			_index = index;
		}
		
		public override void Start ()
		{
			base.Start();
			
			_positionStart = _list.ScrollPosition;
			float fullWidth = RewardItemsScrollList.TotalScrollListWidth(_list);
			float targetWidth = RewardItemsScrollList.ScrollListWidthAfterItem(_list, _index);
			float targetAbsolute = targetWidth - _list.viewableArea.x;
			float fullAbsolute = fullWidth - _list.viewableArea.x;
			// Example: a full width of 1000 and a viewable width of 400 give fullAbsolute 600. A
			// target width of 700 gives targetAbsolute 300, so the end position is 0.5; starting
			// from 0, the duration is 0.5 × 600 / 600 = 0.5 s.
			_positionEnd = targetAbsolute / fullAbsolute;
			_duration = (_positionEnd - _positionStart) * fullAbsolute / 600f;
			
			// When the item already fits in the view (targetAbsolute ≤ 0), the step ends at once
			// without scrolling.
			if (targetAbsolute <= 0f) Done();
		}

		protected override void OnUpdate ()
		{
			// SmoothStep eases in and out, and the final frame snaps exactly to the end position.
			float relative = _time / _duration;
			float position = Mathf.SmoothStep(_positionStart, _positionEnd, relative);
			_list.ScrollListTo(position);
			
			if (_time >= _duration)
			{
				_list.ScrollListTo(_positionEnd);
				Done();
			}
		}
	}

	class Action_AnimateRewardObject : GameAction
	{
		private UIAnimationCurves _curves;
		
		/// <summary>
		/// Adds its own curves component at construction and samples alpha 0 there, so the reward
		/// stays invisible until its turn in the sequence.
		/// </summary>
		public Action_AnimateRewardObject (GameObject rewardObject)
		{
			_curves = rewardObject.AddComponent<UIAnimationCurves>();
			_curves.AnimateColorA = true;
			_curves.AnimateColorChildren = true;
			_curves.ColorA = new AnimationCurve(
				new Keyframe(0f, 0f, 0f, 0f),
				new Keyframe(0.3f, 1f, 0f, 0f));
			_curves.CalculateAnimationTime();
			_curves.CollectElements();
			_curves.Sample(0f);
		}
		
		public override void Start ()
		{
			base.Start ();

			// Scale grows from half size to full over the same 0.3 s as the fade-in.
			_curves.AnimateScaleX = true;
			_curves.ScaleX = new AnimationCurve(
				new Keyframe(0f, 0.5f, 0f, 0f),
				new Keyframe(0.3f, 1f, 0f, 0f));
			_curves.AnimateScaleY = true;
			_curves.ScaleY = new AnimationCurve(
				new Keyframe(0f, 0.5f, 0f, 0f),
				new Keyframe(0.3f, 1f, 0f, 0f));

			_curves.OnFinish += OnFinished;
			_curves.Play();
		}
		
		protected void OnFinished()
		{
			_curves.OnFinish -= OnFinished;
			// The added curves component is removed when the step finishes, leaving the reward
			// view without it.
			UnityEngine.Object.Destroy(_curves);
			_curves = null;
			Finish();
		}
	}
}

/*
 * Drives the map screen's button bar: the heroes and store buttons switch the app to a UI screen,
 * and the events button opens the current timed event through a sequence of dialogs. Init must run
 * first, because it stores the UI context that Update, the counters and every handler read. While
 * the events button is visible, Update refreshes the event badge and countdown each frame. A
 * coroutine polls hero training every two seconds until it attaches a pointer, and
 * UpdateSalesState gives each sale badge the sale with the most time left.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Localization;

public class OnMapButtonsBar : MonoBehaviour
{
    public ButtonProcessor heroesButton;
    public ShaderEffect heroesButtonEffect;
    public ButtonProcessor storeButton;
    public ShaderEffect storeButtonEffect;

    public SaleBadge heroesSaleBadge;
    public SaleBadge itemsSaleBadge;

    public ButtonProcessor eventsButton;
    public PackedSprite eventButtonIcon;

    public GameObject eventTimeBadge;
    public SpriteText eventTimeLeftTimer;
    public TextScale eventTimeLeftScale;

    public ButtonProcessor DEBUG_storeButton;

    public ButtonProcessor CHEAT_button;

    public UISpritesAlligner alligner;

    public GameObject heroesButtonCounter;
    public SpriteText heroesButtonCounterValue;

    /// <summary>
    /// Set only by Init when it gets a non-null context; every other method reaches app state
    /// through it.
    /// </summary>
    private UIContext _uiCtx;

    /// <summary>
    /// Attaches the tap handlers and repositions the layout only for a non-null context. It then
    /// refreshes the skill-point counter and sale badges, starts the training poll and links press
    /// detection to each button's shader highlight. Subscriptions use +=, so each call adds another
    /// handler.
    /// </summary>
    public void Init(UIContext uiCtx)
    {
        DEBUG_storeButton.gameObject.SetActiveRecursively(false);
        if (uiCtx != null)
        {
            _uiCtx = uiCtx;
            
            heroesButton.OnButtonPressed   += Handle_HeroesButtonTapped;
            storeButton.OnButtonPressed    += Handle_StoreButtonTapped;
            eventsButton.OnButtonPressed   += Handle_EventButtonTapped;
            
            alligner.Reposition();
        }

        UpdateSkillsPointCounter();
        UpdateSalesState();
        
        StartCoroutine(CheckTrainingFinished());
        heroesButton.OnPressDetected += heroesButtonEffect.SetHighlighting;
        storeButton.OnPressDetected += storeButtonEffect.SetHighlighting;
        
        UpdateEventsButtonVisibility();
    }

    /// <summary>
    /// Shows the events button only when the config's prerequisite mission is completed and the
    /// current time is strictly after the event manager's start time; otherwise it hides the
    /// button.
    /// </summary>
    public void UpdateEventsButtonVisibility()
    {
        var mission = _uiCtx.app.coreCtx.missionManager.GetMissionById(_uiCtx.GetConfigItem().eventRequireMissionCompleted);
        var eventsStarted = TimeHelper.GetCurrentTime() > _uiCtx.app.coreCtx.gameEventManager.eventsStart;
        bool showEventsButton = mission.isCompleted && eventsStarted;
        UnityUtils.SetVisible(eventsButton.gameObject, showEventsButton);
    }

    private void Handle_IntroEventDialogPlayTapped(GameEvent gameEvent)
    {
        Handle_EventButtonTapped();
    }

    /// <summary>
    /// Does work only while the events button is visible. With no current event, or with now
    /// outside its start and end dates, the time badge is hidden and the icon plays NOEVENTS.
    /// Otherwise the badge is shown and filled with the countdown.
    /// </summary>
    void Update()
    {
        if (UnityUtils.GetVisible(eventsButton.gameObject))
        {
            GameEvent currentEvent = _uiCtx.app.coreCtx.gameEventManager.currentEvent;
            if (currentEvent == null || (!TimeHelper.IsInRange(currentEvent.startDate, currentEvent.endDate, TimeHelper.GetCurrentTime())))
            {
                UnityUtils.SetVisible(eventTimeBadge, false);
                eventButtonIcon.PlayAnim("NOEVENTS");
            }
            else
            {
                UnityUtils.SetVisible(eventTimeBadge, true);

                // Null once currentEventEnd has passed, even if the event's own date range still
                // covers now; that case shows the closed icon.
                var time = GetTimeLeftForNextEvent();
                if (time != null)
                {
                    TimeSpan timeSpan = (TimeSpan)time;
                    // The icon animation index is the event type's numeric value.
                    eventButtonIcon.PlayAnim((int)currentEvent.type);
                    // Shows the two largest units. For example, 2 days 5 hours gives 2d05h, 3
                    // hours 7 minutes gives 03h07m, and 4 minutes 9 seconds gives 04m09s.
                    if (timeSpan.Days > 0)
                    {
                        eventTimeLeftTimer.Text = Strings.GetStringFormat("{0}d{1:D2}h", timeSpan.Days, timeSpan.Hours);
                    }
                    else if (timeSpan.Hours > 0)
                    {
                        eventTimeLeftTimer.Text = Strings.GetStringFormat("{0:D2}h{1:D2}m", timeSpan.Hours, timeSpan.Minutes);
                    }
                    else
                    {
                        eventTimeLeftTimer.Text = Strings.GetStringFormat("{0:D2}m{1:D2}s", timeSpan.Minutes, timeSpan.Seconds);
                    }
                }
                else
                {
                    eventButtonIcon.PlayAnim((int)EventIconClosed.CLOSED);
                }
            }
        }
    }

    /// <summary>
    /// Returns the span from now to currentEventEnd, or null when that end is already in the past;
    /// an end equal to now gives a zero span.
    /// </summary>
    private TimeSpan? GetTimeLeftForNextEvent()
    {
        TimeSpan? timeLeft = null;
        if (_uiCtx.app.coreCtx.gameEventManager.currentEventEnd >= TimeHelper.GetCurrentTime())
        {
            timeLeft = _uiCtx.app.coreCtx.gameEventManager.currentEventEnd - TimeHelper.GetCurrentTime(); 
        }
        return timeLeft;
    }

    /// <summary>
    /// Shows the player's total unspent skill points on the heroes button badge; a total of zero or
    /// less hides the badge.
    /// </summary>
    public void UpdateSkillsPointCounter()
    {
        var unspentPoints = _uiCtx.app.coreCtx.player.GetTotalUnspentSkillPoints(_uiCtx.app.coreCtx);
        if (unspentPoints > 0)
        {
            heroesButtonCounter.SetActiveRecursively(true);
            heroesButtonCounterValue.Text = unspentPoints.ToString();
        }
        else
        {
            heroesButtonCounter.SetActiveRecursively(false);
        }
    }
    
    private void Handle_MoreGamesTapped()
    {
        PlayHavenHandler.Handle_MoreGamesClick();
    }
    
    
    /// <summary>
    /// Does nothing while the app's dialog queue is not empty; otherwise logs the tap and switches
    /// from the map to the Heroes screen.
    /// </summary>
    private void Handle_HeroesButtonTapped()
    {
        if (!_uiCtx.app.dialogsQueue.IsEmpty()) return;
        GameAnalytics.Log_HERO_MENU_BUTTON_TAP();
        UIContextStartUpProfile newContext = new UIContextStartUpProfile();
        newContext.screenNameToStart = "Heroes";
        _uiCtx.app.SwitchToUIScreenFromMap(newContext);
    }
    
    /// <summary>
    /// Same queue check as the heroes button, then logs the tap and switches to the Store screen.
    /// </summary>
    private void Handle_StoreButtonTapped()
    {
        if (!_uiCtx.app.dialogsQueue.IsEmpty()) return;
        GameAnalytics.Log_STORE_BUTTON_TAP();
        UIContextStartUpProfile newContext = new UIContextStartUpProfile();
        newContext.screenNameToStart = "Store";
        _uiCtx.app.SwitchToUIScreenFromMap(newContext);
    }
    
    
    
    /// <summary>
    /// Sets visibility directly, without the mission and start-time checks that
    /// UpdateEventsButtonVisibility applies.
    /// </summary>
    public void SetEventButtonVisible(bool visible)
    {
        UnityUtils.SetVisible(eventsButton.gameObject, visible);
    }

    /// <summary>
    /// Opens the event flow only if the prerequisite mission is completed; unlike
    /// UpdateEventsButtonVisibility, it does not check the events start time.
    /// </summary>
    public void LaunchEventUI()
    {
        var mission = _uiCtx.app.coreCtx.missionManager.GetMissionById(_uiCtx.GetConfigItem().eventRequireMissionCompleted);
        if (mission.isCompleted)
        {
            Handle_EventButtonTapped();
        }
    }

    /// <summary>
    /// Without server time, it shows an ok dialog, logs the failure and stops. With no current
    /// event, or with now outside the event's dates, it shows the absent-event dialog. Otherwise it
    /// builds a list of actions and runs them as one sequence.
    /// </summary>
    private void Handle_EventButtonTapped()
    {
        if (!App.IsServerTimeAvailable())
        {
            StandardDialog.ShowOkDialog(_uiCtx.app, Strings.GetString("IDS_WEEKLY_MISSION"), Strings.GetString("IDS_WEEKLY_MISSION_INTERNET_UNAVIALABLE"));
            GameAnalytics.Log_EVENT_START_SERVER_TIME_FAILED();
            return;
        }

        GameEvent currentEvent = _uiCtx.app.coreCtx.gameEventManager.currentEvent;
        if (currentEvent == null || (!TimeHelper.IsInRange(currentEvent.startDate, currentEvent.endDate, TimeHelper.GetCurrentTime())))
        {
            EventIsAbsentDialog.ShowDialog(_uiCtx.app);
            return;
        }

        // Read once, so both checks below see the state from before StartEventLogic is called.
        bool firstTimeEvent = !currentEvent.GetSpecific().isStarted;

        if (firstTimeEvent)
        {
            currentEvent.GetSpecific().StartEventLogic();
        }

        List<GameAction> actions = new List<GameAction>();

        // On the first open, a WaitForDialogAction around the how-to-play dialog goes ahead of the
        // action that opens the event.
        if (firstTimeEvent)
        {
            actions.Add(new WaitForDialogAction(
                AbstractEventDialog.ShowHowToPlay(_uiCtx.app, currentEvent)
            ));
        }

        // Until a difficulty is chosen, the queued action shows the difficulty dialog. The event
        // dialog opens only from its OnDifficultySelected callback, and the chosen value itself is
        // not used here.
        if (!currentEvent.GetSpecific().subTierDifficultySelected)
        {
            ActionCall openEvent = new ActionCall(
                delegate()
                {
                    {
                        EventDifficultySelectionDialog dlg = EventDifficultySelectionDialog.ShowDialog(_uiCtx.app, currentEvent);
                        dlg.OnDifficultySelected += 
                        (int difficulty) => 
                        {
                            // Drops the selection if the event manager has moved to another event
                            // while the dialog was open, which leaves the flag unset.
                            if (currentEvent != _uiCtx.app.coreCtx.gameEventManager.currentEvent) return;

                            // Set before the event dialog opens, so later taps take the else
                            // branch and skip difficulty selection.
                            currentEvent.GetSpecific().subTierDifficultySelected = true;

                            // Only DUNGEON_KEEPER and HEADHUNTER open a dialog; any other event
                            // type opens nothing.
                            switch (currentEvent.type)
                            {
                                case GameEventType.DUNGEON_KEEPER:

                                    {

                                        var store = currentEvent.GetStore();
                                        DungeonKeeperDialog.ShowDialog(_uiCtx.app, currentEvent);
                                    }
                                    break;
                                case GameEventType.HEADHUNTER:
                                    HeadHunterDialog.ShowDialog(_uiCtx.app, currentEvent);
                                    break;
                            }
                        };
                    }
                }
            );
            actions.Add(openEvent);
        }
        else
        {
            // Difficulty already chosen: the event's dialog opens directly by type, with the same
            // two cases.
            ActionCall openEvent = new ActionCall(
                delegate()
                {
                    switch (currentEvent.type)
                    {
                        case GameEventType.DUNGEON_KEEPER:

                            {

                                var store = currentEvent.GetStore();
                                DungeonKeeperDialog.ShowDialog(_uiCtx.app, currentEvent);
                            }
                            break;
                        case GameEventType.HEADHUNTER:
                            HeadHunterDialog.ShowDialog(_uiCtx.app, currentEvent);
                            break;
                    }
                });
            actions.Add(openEvent);
        }

        // Actions are added in order: how-to-play on the first open only, then the difficulty or
        // event dialog.
        ActionSequence seq = new ActionSequence(actions);

        seq.Start();

    }
    
    /// <summary>
    /// Opens the Store screen in debug mode, setting the debug flag on both the new startup profile
    /// and the current UI context.
    /// </summary>
    private void OpenDEBUGStoreUIScreen()
	{
		UIContextStartUpProfile newContext = new UIContextStartUpProfile();
        newContext.screenNameToStart = "Store";
		newContext.debugStore = true;
        _uiCtx.app.SwitchToUIScreenFromMap(newContext);
		_uiCtx.debugStore = true;
    }

    /// <summary>
    /// Yields one frame, then every two seconds builds a fresh training state for each hero. The
    /// first time any hero is TRAINING_COMPLETE or NEED_TRAINING, it creates the pointer prefab
    /// under the heroes button and ends, so one run creates at most one pointer.
    /// </summary>
    private IEnumerator CheckTrainingFinished()
    {
        yield return null;
        while (true)
        {
            List<Hero> heroes = _uiCtx.app.coreCtx.heroes.Get();

            bool haveTrainingComplete = false;
            bool haveNeedTraining = false;

            foreach(Hero hero in heroes)
            {
                HeroTrainingState state = new HeroTrainingState(hero, _uiCtx.app);
                state.Update();
                HeroTrainingState.State s = state.GetState();
                if (s == HeroTrainingState.State.TRAINING_COMPLETE) haveTrainingComplete = true;
                if (s == HeroTrainingState.State.NEED_TRAINING) haveNeedTraining = true;
            }

            if (haveNeedTraining || haveTrainingComplete)
            {
                GameObject o = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "OnMapButtonPointer");
                o.transform.parent = heroesButton.transform;
                
                // Local offset from the heroes button: 110 to the left, 22 up and 3.5 lower on z.
                Vector3 loc = Vector3.zero;
                loc.y += 22;
                loc.z -= 3.5f;
                loc.x -= 110;
                o.transform.localPosition = loc;
                             
                OnMapButtonPointer pointer = o.GetComponent<OnMapButtonPointer>();
                // The training-complete message takes priority when heroes are in both states.
                if (haveTrainingComplete) pointer.Initialize(heroesButton, Strings.GetString("IDS_ON_MAP_TRAINING_COMPLETE"));
                else if (haveNeedTraining) pointer.Initialize(heroesButton, Strings.GetString("IDS_ON_MAP_NEED_TRAINING"));
                
                yield break;
            }

            yield return new WaitForSeconds(2.0f);
        }
    }

    /// <summary>
    /// Each badge follows its config flag. When the flag is on, the badge gets the sale item with
    /// the most time left, which is null if nothing is on sale. When the flag is off, the badge is
    /// cleared with null.
    /// </summary>
    public void UpdateSalesState()
    {
        if (_uiCtx.GetConfigItem().heroesSale.Value)
        {
            heroesSaleBadge.SetHeroPackContent(HeroPackWithLongestSale(), _uiCtx);
        }
        else
        {
            heroesSaleBadge.SetContent(null);
        }

        if (_uiCtx.GetConfigItem().itemsSale.Value)
        {
            itemsSaleBadge.SetContent(ItemWithLongestSale());
        }
        else
        {
            itemsSaleBadge.SetContent(null);
        }
    }

    /// <summary>
    /// Scans the HEROES shop group and keeps the on-sale pack with the greatest overrideTimeLeft,
    /// starting from TimeSpan.MinValue. Because the test is a strict &gt;, ties keep the earlier
    /// item. Returns null when no pack is on sale.
    /// </summary>
    HeroPackShopItem HeroPackWithLongestSale()
    {
        ShopConfigGroup configGroup = _uiCtx.shopConfig.groups[(int)ShopGroupIdentifiers.HEROES];
        HeroPackShopItem bestItem = null;

		TimeSpan longestSale = TimeSpan.MinValue;
        foreach (ShopConfigGroup.Reference reference in configGroup.itemRefs)
        {
            HeroPackShopItem candidate = reference.item as HeroPackShopItem;
            if (candidate.OnSale())
            {
                TimeSpan saleTimeLeft = candidate.overrideTimeLeft;
                
                if (saleTimeLeft > longestSale)
                {
                    longestSale = saleTimeLeft;
                    bestItem = candidate;
                }
            }
        }

        return bestItem;
    }
	
	/// <summary>
	/// Same scan over the ITEMS group with ItemShopItem entries; for example, items with 3h and 5h
	/// left give the 5h one.
	/// </summary>
	ShopConfigItem ItemWithLongestSale()
	{
	    ShopConfigGroup configGroup = _uiCtx.shopConfig.groups[(int)ShopGroupIdentifiers.ITEMS];
        ItemShopItem bestItem = null;

		TimeSpan longestSale = TimeSpan.MinValue;
        foreach (ShopConfigGroup.Reference reference in configGroup.itemRefs)
        {
            ItemShopItem candidate = reference.item as ItemShopItem;
            if (candidate.OnSale())
            {
                TimeSpan saleTimeLeft = candidate.overrideTimeLeft;
                
                if (saleTimeLeft > longestSale)
                {
                    longestSale = saleTimeLeft;
                    bestItem = candidate;
                }
            }
        }

        return bestItem;
	}
}

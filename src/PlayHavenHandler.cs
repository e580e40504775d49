using System;
using System.Collections.Generic;
using Zenmetor.Plugins.AAds;
using Zenmetor.User;

/// <summary>
/// Utility to work with PlayHaven event triggers
/// </summary>
public static class PlayHavenHandler
{
	/// <summary>
	/// Holds one queued show request with its display flags until the queue is finished.
	/// </summary>
	private class PublisherContentRequest
	{
		public PlacementType request;
		public bool showOverlayImmediately;
		public bool showErrorMessage;
		
		public PublisherContentRequest(PlacementType request, bool showOverlayImmediately, bool showErrorMessage)
		{
			this.request = request;
			this.showOverlayImmediately = showOverlayImmediately;
			this.showErrorMessage = showErrorMessage;
		}
	}
	
	private class PlayHavenLogger : LoggerSingleton<PlayHavenLogger>
	{
		public PlayHavenLogger()
		{
			SetLoggerName("App.PlayHaven");
		}
	}
	
	#region Enums
	/// <summary>
    /// Define what kind of triggers we can get and show them on platform.
    /// </summary>
    public enum PlacementType
    {
		invalid = -1,           // it's just status

		new_tier_unlocked_2,    // player unlocks tier 2 (after any battle or mission, "win" or "lose")
		new_tier_unlocked_3,    // player unlocks tier 3 (after any battle or mission, "win" or "lose")
		new_tier_unlocked_4,    // player unlocks tier 4 (after any battle or mission, "win" or "lose")
		new_tier_unlocked_5,    // player unlocks tier 5 (after any battle or mission, "win" or "lose")
		new_tier_unlocked_6,    // player unlocks tier 6 (after any battle or mission, "win" or "lose")

		tutorial_end,           // when tutorial phase finished (and accomplished tutorial mission)
		game_launch,            // when the game launches (after all banners and logo drawing), not when it goes from suspension

		village_1_elite_failure_1,              // after first loss, in elite mission, in the first village
		village_1_failure_3,                    // after third consecutive loss in one mission in first village
		village_1_failure_5,                    // after fifth consecutive loss in one mission in first village
		village_1_success_5,                    // after fifth consecutive win in one mission in first village
	
		village_2_elite_failure_1,              // after first loss, in elite mission, in the second village
		village_2_failure_3,                    // after third consecutive loss in one mission in second village
		village_2_failure_5,                    // after fifth consecutive loss in one mission in second village
		village_2_success_5,                    // after fifth consecutive win in one mission in second village
	
		village_3_elite_failure_1,              // after first loss, in elite mission, in the third village
		village_3_failure_3,                    // after third consecutive loss in one mission in third village
		village_3_failure_5,                    // after fifth consecutive loss in one mission in third village
		village_3_success_5,                    // after fifth consecutive win in one mission in third village
	
		village_4_elite_failure_1,              // after first loss, in elite mission, in the fourth village
		village_4_failure_3,                    // after third consecutive loss in one mission in fourth village
		village_4_failure_5,                    // after fifth consecutive loss in one mission in fourth village
		village_4_success_5,                    // after fifth consecutive win in one mission in fourth village
	
		village_5_elite_failure_1,              // after first loss, in elite mission, in the fifth village
		village_5_failure_3,                    // after third consecutive loss in one mission in fifth village
		village_5_failure_5,                    // after fifth consecutive loss in one mission in fifth village
		village_5_success_5,                    // after fifth consecutive win in one mission in fifth village
	
		village_6_elite_failure_1,              // after first loss, in elite mission, in the sixth village
		village_6_failure_3,                    // after third consecutive loss in one mission in sixth village
		village_6_failure_5,                    // after fifth consecutive loss in one mission in sixth village
		village_6_success_5,                    // after fifth consecutive win in one mission in sixth village
	
		village_7_elite_failure_1,              // after first loss, in elite mission, in the seventh village
		village_7_failure_3,                    // after third consecutive loss in one mission in seventh village
		village_7_failure_5,                    // after fifth consecutive loss in one mission in seventh village
		village_7_success_5,                    // after fifth consecutive win in one mission in seventh village
	
		village_8_elite_failure_1,              // after first loss, in elite mission, in the eighth village
		village_8_failure_3,                    // after third consecutive loss in one mission in eighth village
		village_8_failure_5,                    // after fifth consecutive loss in one mission in eighth village
		village_8_success_5,                    // after fifth consecutive win in one mission in eighth village
	
		village_9_elite_failure_1,              // after first loss, in elite mission, in the ninth village
		village_9_failure_3,                    // after third consecutive loss in one mission in ninth village
		village_9_failure_5,                    // after fifth consecutive loss in one mission in ninth village
		village_9_success_5,                    // after fifth consecutive win in one mission in ninth village
	
		village_10_elite_failure_1,             // after first loss, in elite mission, in the tenth village
		village_10_failure_3,                   // after third consecutive loss in one mission in tenth village
		village_10_failure_5,                   // after fifth consecutive loss in one mission in tenth village
		village_10_success_5,                   // after fifth consecutive win in one mission in tenth village
	
		village_11_elite_failure_1,             // after first loss, in elite mission, in the eleventh village
		village_11_failure_3,                   // after third consecutive loss in one mission in eleventh village
		village_11_failure_5,                   // after fifth consecutive loss in one mission in eleventh village
		village_11_success_5,                   // after fifth consecutive win in one mission in eleventh village
	
		village_12_elite_failure_1,             // after first loss, in elite mission, in the twelfth village
		village_12_failure_3,                   // after third consecutive loss in one mission in twelfth village
		village_12_failure_5,                   // after fifth consecutive loss in one mission in twelfth village
		village_12_success_5,                   // after fifth consecutive win in one mission in twelfth village

		mission_end_1,          // when player returns from a first mission in this session (after any battle/mission win/lose)
		mission_end_2,          // when player returns from a second mission in this session (after any battle/mission win/lose)
		mission_end_3,          // when player returns from a third mission in this session (after any battle/mission win/lose)
		mission_end_4,          // when player returns from a fourth mission in this session (after any battle/mission win/lose)
		mission_end_5,          // when player returns from a fifth mission in this session (after any battle/mission win/lose)
		mission_end_6,          // when player returns from a sixth mission in this session (after any battle/mission win/lose)
		mission_end_7,          // when player returns from a seventh mission in this session (after any battle/mission win/lose)
		mission_end_8,          // when player returns from a eighth mission in this session (after any battle/mission win/lose)
		mission_end_9,          // when player returns from a ninth mission in this session (after any battle/mission win/lose)
		mission_end_10,         // when player returns from a tenth mission in this session (after any battle/mission win/lose)
		mission_end_11plus,     // when player returns from a every next mission (after 10) in this session (after any battle/mission win/lose)
	
		tutorial_start,         // when tutorial battle started
		tutorial_store_enter,   // when player enters first store (after tutorial is done)
		bank_launch,            // when player enters bank
		more_games,             // when player clicks more-games logo in account screen
		tj_closed,              // when player has clicked the Sponsorpay widget and he clicked the exit button or doesn't complete the mission

		store_launch_1,         // when player enters tier-1 store other than the first tutorial store
		store_launch_2,         // when player enters tier-2 store other than the first tutorial store
		store_launch_3,         // when player enters tier-3 store other than the first tutorial store
		store_launch_4,         // when player enters tier-4 store other than the first tutorial store
		store_launch_5,         // when player enters tier-5 store other than the first tutorial store
		store_launch_6,         // when player enters tier-6 store other than the first tutorial store
	
		map_launch_1,           // when player enters tier-1 map
		map_launch_2,           // when player enters tier-2 map
		map_launch_3,           // when player enters tier-3 map
		map_launch_4,           // when player enters tier-4 map
		map_launch_5,           // when player enters tier-5 map
		map_launch_6,           // when player enters tier-6 map
	
		herogrid_launch_1,      // when player enters tier-1 herogrid
		herogrid_launch_2,      // when player enters tier-2 herogrid
		herogrid_launch_3,      // when player enters tier-3 herogrid
		herogrid_launch_4,      // when player enters tier-4 herogrid
		herogrid_launch_5,      // when player enters tier-5 herogrid
		herogrid_launch_6,      // when player enters tier-6 herogrid
		
		iap_cancelled_in_store  // when player cancels IAP purchase (not by buying anything else or proceeding a mission)
	}
    #endregion // Enums
	
    #region Variables: Private

	/// <summary>
	/// Null before Start and after Finish; every handler that reads it checks for null first.
	/// </summary>
	static CoreContext _ctx;
    static PlayHavenInterface.PurchaseInitiatedHandler _purchaseInitiatedHandler;
	
	// queue to show them synchronously and check queue-time
	static List<PublisherContentRequest> _queuePublisher = new List<PublisherContentRequest>();
	/// <summary>
	/// While true, requests are meant to collect in _queuePublisher instead of showing straight
	/// away.
	/// </summary>
	static bool _addToQueuePublisher = false;
	
	// PlayHaven shows PH itself.
	// Also, on IAP window, platform's AdActivity.onPause() method is being called.
	// We need to avoid PublisherContentRequest show on AdActivity.onPause() because of IAP
	static bool _suspendBecauseIAP = false;

	// when game launches (after all banners and logo drawing), we must draw placement only once!
	// not on resuming from suspend
	static bool _gameLaunchShown = false;

	// when user finishes tutorial, we are drawing splash and then - placement
	static bool _tutorialFinishedInThisSession = false;
	
	// when user returns from a dungeon, we are drawing splash and then - placement twice after any mission/battle
	static bool _returnFromDungeon = false;
	
    #endregion // Variables: Private

    #region Methods: Public

	/// <summary>
	/// Start PublisherContentRequest queued mode. 
	/// Several calls will be queued and you'll need to call FinishPublisherContentRequestQueue to start one of them.
	/// </summary>
	public static void StartPublisherContentRequestQueue()
	{
		_addToQueuePublisher = true;
	}

	/// <summary>
	/// Finish PublisherContentRequest queued mode.
	/// It will then start PublisherContentRequest with highest priority (lowest enum number) only 
	/// if startRequest = true.
	/// </summary>
	/// <param name='startRequest'>
	/// If set to <c>true</c>, it will start the highest priority queued PublisherContentRequest.
	/// </param>
	public static void FinishPublisherContentRequestQueue(bool startRequest)
	{
		// The winner is the request with the lowest enum value; on a tie the one queued first
		// stays, because the comparison is strict.
		if(startRequest)
		{
			PublisherContentRequest pcRequest = null;
			foreach (PublisherContentRequest pc in _queuePublisher) 
			{
				if(pcRequest == null)
				{
					pcRequest = pc;
				}
				else if(pc.request < pcRequest.request)
				{
					pcRequest = pc;
				}
			}

			if(pcRequest != null)
			{
				StartPublisherContentRequestImmediately(pcRequest);
			}
		}

		// The queue is cleared and queued mode is ended whether or not a request was started.
		_addToQueuePublisher = false;
		_queuePublisher.Clear();
	}
	
	public static void LogBuyVGP( string productID )
	{
	}

    public static void Init()
    {
		/// wrap dialog to call synchronously
		PlayHavenInterface.OnPurchaseInitiated += (productId) => 
			{
				// The purchase dialog is only opened once App is initialized; earlier purchase
				// events are dropped.
				if(App.IsInitialized())
					IAPDIalog.GetInstance ().TryStartVGPPurchase(productId);
			};
    }

    public static void Start(CoreContext ctx)
    {
        // OnSuspend reads _ctx, so it must be set before the handler is subscribed.
        _ctx = ctx; // set this first for OnSuspend handler
        // track game events
		UnityApplication.Instance().OnAppPause += OnSuspend;
    }

    public static void Finish()
    {
		// stop game events
		UnityApplication.Instance().OnAppPause -= OnSuspend;

        // The handler is removed first, so a pause event arriving during Finish still sees a valid
        // context.
        _ctx = null;    // set this last for OnSuspend handler
    }

	public static void SetSuspendBecauseIAP()
	{
		_suspendBecauseIAP = true;
	}

	private static void OnSuspend(bool suspend)
	{
		// Only the resume edge (suspend == false) shows the launch placement, and only after a
		// real launch has already shown once.
		if (!suspend) 
		{
			if (_ctx != null && !_ctx.isTutorial)
			{
				bool isMapLoadedFromDungeon = _ctx.app.dungeonCtx != null && _ctx.app.dungeonCtx.started;
				if (_gameLaunchShown && !_suspendBecauseIAP 				// don't show on any suspension - only on real launch
					&& !_ctx.app.loadingNow 								// also, not on load from bank
					&& !_returnFromDungeon									// also, not after the dungeon
					&& !_tutorialFinishedInThisSession						// also, not after the tutorial 
					&& !isMapLoadedFromDungeon    							// also not when map resumes from dungeon
				   )
				{
					GameLaunchPlacement();
				}
			}

			// The IAP flag is cleared on every resume, so it excuses only the one resume that
			// follows the purchase window.
			_suspendBecauseIAP = false;
		}
	}

    public static void Handle_GameLaunch()
    {
		if(_ctx != null)
		{
			// During the tutorial the launch is marked as shown without showing it, so later
			// resumes can still use the launch placement.
			if (_ctx.isTutorial)
				_gameLaunchShown = true;
			else
			{
				if(!_gameLaunchShown)
				{
					_gameLaunchShown = true;
					
					// show placement
					GameLaunchPlacement();
				}
			}
		}
    }
	
	private static bool CanShowPlacement()
	{
		return true;
	}
	
    /// <summary>
    /// The overlay and error flags are passed along but not used here; only the enum name is sent
    /// as the interstitial placement id.
    /// </summary>
    private static void StartPublisherContentRequestImmediately(PlacementType request, bool showOverlayImmediately, bool showErrorMessage)
    {
		if(CanShowPlacement() == true)
		{
			Advertising.ShowInterstitial(request.ToString());
		}
    }
	
	private static void StartPublisherContentRequestImmediately(PublisherContentRequest pcRequest)
	{
		StartPublisherContentRequestImmediately(pcRequest.request, pcRequest.showOverlayImmediately, pcRequest.showErrorMessage);
	}

    private static void StartPublisherContentRequest(PlacementType request, bool showOverlayImmediately, bool showErrorMessage)
    {
		StartPublisherContentRequestImmediately(request, showOverlayImmediately, showErrorMessage);
    }
	
	private static void GameLaunchPlacement()
	{
		StartPublisherContentRequest(PlacementType.game_launch, false, false);
	}

	// merge functions: convert prefix + number into enum result
	private static PlacementType GetPlacementType(string prefix, int postfix)
	{
		return LangUtils.StringToEnum<PlacementType>( prefix + postfix.ToString() );
	}

    public static void Handle_StoreLaunch(int tier)
    {
		if (_ctx != null && !_ctx.isTutorial)
		{
			StartPublisherContentRequest( GetPlacementType("store_launch_", tier), false, false );
		}
    }

    public static void Handle_NewTierUnlocked(int tier)
    {
		if (_ctx != null && !_ctx.isTutorial)
		{
			StartPublisherContentRequest( GetPlacementType("new_tier_unlocked_", tier), false, false );
		}
    }

    public static void Handle_MapLaunch(int tier)
    {
		if (_ctx != null && !_ctx.isTutorial)
		{
			StartPublisherContentRequest( GetPlacementType("map_launch_", tier), false, false );
		}
    }

    public static void Handle_HeroGridLaunch(int tier)
    {
		if (_ctx != null && !_ctx.isTutorial)
		{
			StartPublisherContentRequest( GetPlacementType("herogrid_launch_", tier), false, false );
		}
    }

    public static void Handle_BankStart()
    {
		if (_ctx != null && !_ctx.isTutorial) 
		{
			StartPublisherContentRequest(PlacementType.bank_launch, false, false);
		}
    }

    public static void Handle_MoreGamesClick()
    {
		StartPublisherContentRequest(PlacementType.more_games, true, true);
    }
	
	public static void Handle_ContextShutdown()
	{
		PlayHavenInterface.CancelCurrentContentRequest();
	}

	public static void SetTutorialFinishedInThisSession()
	{
		_tutorialFinishedInThisSession = true;
	}

	public static void Handle_TutorialFinishedInThisSession()
	{
		if (_tutorialFinishedInThisSession) 
		{
			_tutorialFinishedInThisSession = false;
			
			StartPublisherContentRequest (PlacementType.tutorial_end, false, false);
		}
	}

	public static void SetReturnFromDungeon()
	{
		_returnFromDungeon = true;
	}
	
    public static void Handle_ReturnedFromDungeon()
    {
		// _returnFromDungeon must still be true here, because Handle_MissionFinished returns early
		// when it is false.
		if (_ctx != null && !_ctx.isTutorial && _ctx.player != null && _returnFromDungeon) 
		{
			// we must handle both mission events to set their num-lose counters correctly
			Handle_MissionFinished();
			
			// Cleared after the mission check and before the counter increment, so one dungeon
			// return is handled only once.
			_returnFromDungeon = false;
			
			// inc session counter
			_ctx.player.playhaven_returnsFromDungeon++;
			
			// any time return from mission
			if(_ctx.player.playhaven_returnsFromDungeon > 0)
			{
				PlacementType pt = PlacementType.mission_end_11plus;
				int returns = _ctx.player.playhaven_returnsFromDungeon;
				// Returns 1 to 10 map to mission_end_1 to mission_end_10; the 11th return and
				// every later one share mission_end_11plus.
				if(returns < 11)
				{
					pt = GetPlacementType("mission_end_", returns);
				}

				StartPublisherContentRequest(pt, false, false);
			}
		}
	}

	public static void Handle_MissionFinished()
	{
		// Runs only while a dungeon return is pending, outside the tutorial, and with a player and
		// map context present.
		if(!_returnFromDungeon || _ctx == null || _ctx.isTutorial || _ctx.player == null || _ctx.app.mapCtx == null)
			return;
		
		MapContext mapCtx = _ctx.app.mapCtx;
		if (mapCtx.lastEncounterInfo == null)
		      return;
		
		// Assumes battleVisited is set whenever lastEncounterInfo exists.
		string battleId = mapCtx.lastEncounterInfo.battleVisited.battleId;
		BattleResult result = mapCtx.lastEncounterInfo.battleResult;

		Mission mission = _ctx.missionManager.FindMissionByBattleId(battleId);
		if(mission == null)
			return;
		
		int village = mission.reference.village;
		
		int villageWins = _ctx.analytics.GetVillageWins(village);
		int villageLoses = _ctx.analytics.GetVillageLoses(village);

		// For example, village 4 gives the prefix "village_4", then names such as
		// village_4_failure_3.
		string prefix = "village_" + village;
		PlacementType pt = PlacementType.invalid;

		// PROCESS them in following order!
		if(villageWins == 5 && result == BattleResult.Win)
		{
			pt = LangUtils.StringToEnum<PlacementType>( prefix + "_success_5" );
		}
		else if(villageLoses == 3 && result == BattleResult.Lose)
		{
			pt = LangUtils.StringToEnum<PlacementType>( prefix + "_failure_3" );
		}
		else if(villageLoses == 5 && result == BattleResult.Lose)
		{
			pt = LangUtils.StringToEnum<PlacementType>( prefix + "_failure_5" );
		}
		// first elite loss watcher
		else if(result == BattleResult.Lose && mission.isElite) 
	    {
			pt = LangUtils.StringToEnum<PlacementType>( prefix + "_elite_failure_1" );
		}

		// A win that matches no rule leaves pt invalid, and nothing is shown.
		if(pt != PlacementType.invalid)
		{
			StartPublisherContentRequest(pt, false, false);
		}
	}
	
	
	public static void Handle_TutorialStart()
	{
		StartPublisherContentRequest(PlacementType.tutorial_start, false, false);
	}
	
	public static void Handle_TutorialStoreEnter()
	{
		StartPublisherContentRequest(PlacementType.tutorial_store_enter, false, false);
	}
	
	public static void Handle_IAPCancelledInStore()
	{
		StartPublisherContentRequest(PlacementType.iap_cancelled_in_store, false, false);
	}
	
	public static void Handle_TapJoyClosed()
	{
		StartPublisherContentRequest(PlacementType.tj_closed, false, false);
	}

	static PlayHaven.PurchaseResolution GetResolution( ICInAppPurchase.TRANSACTION_STATE state )
	{
		// GOOD
		if(state == ICInAppPurchase.TRANSACTION_STATE.SUCCESS)
			return PlayHaven.PurchaseResolution.Buy;
		
		// CANCELLED
		if(state == ICInAppPurchase.TRANSACTION_STATE.CANCELLED)
			return PlayHaven.PurchaseResolution.Cancel;
		
		// BAD - UNSURE
		return PlayHaven.PurchaseResolution.Error;
	}

	public static void Handle_SendIAPTracking( string productId, ICInAppPurchase.TRANSACTION_STATE state )
	{
		/// disable tracking. See PlayHaven manual, can be created Exception if we give Trackings on PurchasingStarted, see 'unity_ph4_sdk_manual.pdf'
	}
	
	public static void Handle_SendVGPTracking( ICInAppPurchase.TRANSACTION_STATE state )
	{
		/// disable tracking. See PlayHaven manual, can be created Exception if we give Trackings on PurchasingStarted, see 'unity_ph4_sdk_manual.pdf'
	}
    #endregion // Methods

}

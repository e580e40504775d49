/*
 * Shows a dialog where the player picks friends to challenge in a game event, with an optional
 * soft-currency reward for sending the challenge. ShowPlayersDialog opens it only when challenges
 * are supported and the connection check passes, and keeps it in a static instance. Initialize
 * asks for friends asynchronously, and the static callbacks pass the result to that instance, or
 * drop it once CloseDialog has cleared it. FillPlayers builds the scroll list and hooks each
 * plate, and each plate toggle changes a running selection count that sets the button's label and
 * colour. Pressing the button sends the challenge, logs it, grants the reward and closes the
 * dialog after the confirmation dialog closes.
 */
using UnityEngine;
using static App.Configuration.Events;
using UnityEngine.SocialPlatforms;
using static SocialHandler;
using Zenmetor.Localization;
using System.Collections.Generic;
using System;

public class ChallengesPlayersDialog : AbstractClosableButtonsDialog
{
	public PageScrollList playersScrollList;
	public UIAnimationCurves startAnimation;
	public GameObject modalOverlay;
	public SysFontText playerNameLabel;
	public SpriteText playerScoreLabel;
	public Transform buttonPlaceholder1;
	public Transform buttonPlaceholder2;
	public GameObject coins;
	public SpriteText reward;
	public SpriteText rewardAmount;
	private EventTypeConf _eventTypeConf;
	private List<ChallengesPlayersDialogPlate> _friendsPlates;
	private List<Player> _friendsList;
	/// <summary>
	/// Static so the static social callbacks can reach the open dialog; CloseDialog sets it to
	/// null, so any callback that arrives later does nothing.
	/// </summary>
	private static ChallengesPlayersDialog _instance;
	private CustomButton _challengeButton;
	private int _rewardSoft;
	/// <summary>
	/// Running count of checked plates, changed by one on each toggle in Handle_ChallengePlayer and
	/// never recounted from the plates.
	/// </summary>
	private int _amountPlayersForChallenge;
	public GameObject scrollListOverlay;
	public Transform loadingSymbol;
	private string _strChallengeDisabled=string.Empty;
	/// <summary>
	/// Set in Initialize; the enabled text is a format string that takes the selected count.
	/// </summary>
	private string _strChallengeEnabled=string.Empty;
	public static float rotationSpeed=0.1f;
	/// <summary>
	/// Starts true, so the first loadingNow = true in Initialize changes no visibility and only the
	/// later false hides the spinner and overlay.
	/// </summary>
	private bool _rotateLoader=true;
	
	protected override string GetPrefabName ()
	{
		return "ChallengesPlayersDialog";
	}

	public event Action<ChallengesPlayersDialog> OnChallenge;

	/// <summary>
	/// Returns null when challenges are unsupported or the connection check fails, so callers must
	/// check the result.
	/// </summary>
	public static ChallengesPlayersDialog ShowPlayersDialog (App app, GameEventType gameEventType, int rewardSoft)
	{
		if (app.socialHandler.ChallengesSupported (app) && app.CheckInternetConnection(true)) {
			_instance = AbstractDialog.ShowDialog (app, "ChallengesPlayersDialog") as ChallengesPlayersDialog;
			_instance.Initialize (gameEventType, rewardSoft);
			return _instance;
		}
		return null;
	}
	
	private void Initialize (GameEventType gameEventType, int rewardSoft)
	{
		_rewardSoft = rewardSoft;
		loadingNow=true;
		_eventTypeConf = _app.conf.events.eventTypes.Find (conf => gameEventType == conf.type);
		playerNameLabel.Text = string.Empty;
		playerScoreLabel.Text = _app.coreCtx.player.GetCurrency (_eventTypeConf.currencyPointId).ToString ();
		UnityUtils.Scale (playerScoreLabel);
		UnityUtils.SetVisible (modalOverlay, true);
		
		startAnimation.Play ();
		// The overlay blocks input until the opening animation finishes.
		startAnimation.OnFinish += () => UnityUtils.SetVisible (modalOverlay, false);
		playersScrollList.EventFillData += Handle_PlayerPlateAppears;
		playersScrollList.EventFreeData += Handle_PlayerPlateDisappears;
		// The result arrives later through FillPlayersInInstance or GCFailInInstance, not on this
		// call.
		_app.socialHandler.GetFriendsForChallenge (_eventTypeConf, FillPlayersInInstance, GCFailInInstance);
		
		// With no reward, the reward widgets are hidden and the button goes into the first
		// placeholder instead of the second.
		if (_rewardSoft == 0) {
			UnityUtils.SetVisible (coins, false);
			UnityUtils.SetVisible (reward.gameObject, false);
			UnityUtils.SetVisible (rewardAmount.gameObject, false);
		} else {
			reward.Text = Strings.GetString ("IDS_CHALLENGE_PLAYER_REWARD");
			UnityUtils.Scale (reward);
			rewardAmount.Text = _rewardSoft.ToString ();
			UnityUtils.Scale (rewardAmount);
		}
		_strChallengeDisabled=Strings.GetString ("IDS_CHALLANGE_PLAYER_BUTTON");
		_strChallengeEnabled= Strings.GetString ("IDS_CHALLENGE_PLAYER_COMPLETE_BUTTON");
		
		_challengeButton = CustomButton.CreateButton (CustomButton.Size.wide, CustomButton.Colour.SEA, _strChallengeDisabled, "challenge", _rewardSoft == 0 ? buttonPlaceholder1 : buttonPlaceholder2);
		_challengeButton.OnButtonPressed += Handle_ChallengeButtonPressed;
	}
	
	private void Handle_ChallengeButtonPressed ()
	{
		// Sending needs at least one checked friend; otherwise an informational OK dialog is shown
		// and nothing is sent.
		if (0 < (_amountPlayersForChallenge)) {
			List<Player> playersForChallenge = new List<Player>();
			// Null entries are skipped because FillPlayers also stores null for list items that
			// have no plate.
			_friendsPlates.ForEach(plate => { if(plate != null && plate.GetPlayer().check) { playersForChallenge.Add(plate.GetPlayer());} });
			_app.socialHandler.ChallengesPlayersDialog (_app, _eventTypeConf, playersForChallenge, null);
			GameAnalytics.Log_CHALLENGE_SENT(_eventTypeConf, _app.dungeonCtx.started? "dungeon":"map", _rewardSoft, playersForChallenge.Count);
			
			LangUtils.InvokeEvent (OnChallenge, this);
			ChallengesPlayersConfirmationDialog dialog = ChallengesPlayersConfirmationDialog.ShowDialog (_app, _rewardSoft);
			// GiveReward sets _rewardSoft to zero, so a second payout adds nothing.
			GiveReward ();
			// This dialog closes when the confirmation dialog closes.
			dialog.OnDialogClosed += CloseDialog;
		} else {
			StandardDialog dialog = StandardDialog.ShowOkDialog (_app, Strings.GetString ("IDS_GAMECENTER_CHALLENGE_DLG_SELECT_PLAYERS_TITLE"), Strings.GetString ("IDS_GAMECENTER_CHALLENGE_DLG_SELECT_PLAYERS_TEXT"));
		}
	}
	
	private static void GCFailInInstance ()
	{
		if (_instance != null) {
			_instance.GCFail ();			
		}
	}
	
	private static void FillPlayersInInstance (ILeaderboard leaderboard, ILeaderboard leaderboardStars)
	{
		if (_instance != null) {
			_instance.FillPlayers (leaderboard, leaderboardStars);
		}
	}
	
	private void GCFail ()
	{
		StandardDialog dialog = StandardDialog.ShowOkDialog (_app, Strings.GetString ("IDS_GAMECENTER_CHALLENGE_DLG_FAIL_TITLE"), Strings.GetString ("IDS_GAMECENTER_CHALLENGE_DLG_FAIL_TEXT"));
		dialog.OnDialogClosed += CloseDialog;
	}

	private void FillPlayers (ILeaderboard leaderboard, ILeaderboard leaderboardStars)
	{
		loadingNow=false;
		int maxLength = 15;
		string nameTitle = _app.socialHandler.username;
		// Keeps 15 characters and adds an ellipsis, so a 20-character name shows as 15 characters
		// plus "...".
		if(maxLength< nameTitle.Length)
		{
			nameTitle = nameTitle.Substring(0,maxLength)+"...";
		}
		playerNameLabel.Text = nameTitle;
		_friendsList = _app.socialHandler.GetFriendsForChallengeByLeaderboard (leaderboard, leaderboardStars);
		// Holds one entry per scroll item in index order, null where an item has no plate.
		_friendsPlates = new List<ChallengesPlayersDialogPlate> (_friendsList.Count);
		// Clears items from any earlier fill before the list is rebuilt for the new friend count.
		playersScrollList.FreeItems ();
		playersScrollList.Init (_friendsList.Count);
		playersScrollList.ScrollToItemIndexInstantly (0);
		for (int i = 0; i < playersScrollList.Count; i++) {
			IUIListObject item = playersScrollList.GetItem (i);
			ChallengesPlayersDialogPlate plate = (item == null || item.Equals (null)) ? null : item.gameObject.GetComponentInChildren<ChallengesPlayersDialogPlate> ();
			if (plate != null) {
				plate.OnPlayerChallengeTaped += Handle_ChallengePlayer;
				plate.SetScrollList (playersScrollList);
			}
			_friendsPlates.Add (plate);
		}
	}
	
	private void GiveReward ()
	{
		_app.coreCtx.player.soft += _rewardSoft;
		_rewardSoft = 0;
	}
	
	/// <summary>
	/// The static instance is cleared at once, while the base close waits for the reversed
	/// animation to finish.
	/// </summary>
	public override void CloseDialog ()
	{
		_app.socialHandler.ClearTmpVariables ();
		// Unsubscribing stops pending friend-request callbacks from reaching this dialog.
		_app.socialHandler.UnSubscribeFromFriendsForChallengeActions (FillPlayersInInstance, GCFailInInstance);
		UnityUtils.SetVisible (modalOverlay, true);
		startAnimation.Play (-1);
		startAnimation.OnFinish += base.CloseDialog;
		_instance = null;
	}
	
	private void Handle_ChallengePlayer (ChallengesPlayersDialogPlate playerPlate)
	{
		// Adds 1 when the plate's player is now checked and subtracts 1 when unchecked; after two
		// checks and one uncheck the count is 1 and the button shows the enabled text.
		_amountPlayersForChallenge+=playerPlate.GetPlayer().check?1:-1;
		if (0 < (_amountPlayersForChallenge)) {
			_challengeButton.SetText (string.Format (_strChallengeEnabled,_amountPlayersForChallenge));
			_challengeButton.colour= CustomButton.Colour.GREEN;
		} else {
			_challengeButton.SetText (_strChallengeDisabled);
			_challengeButton.colour= CustomButton.Colour.SEA;
		}
	}

	private void Handle_PlayerPlateAppears (IUIObject container, int index)
	{
		// Fill requests that come before FillPlayers are ignored, because _friendsList is not set
		// yet.
		if (!loadingNow) {
			ChallengesPlayersDialogPlate plate = container.gameObject.GetComponent<ChallengesPlayersDialogPlate> ();
			Player player = _friendsList [index];
			plate.SetContent (player);
		}
	}
	
	private void Handle_PlayerPlateDisappears (IUIObject container, int index)
	{
	}
	
	/// <summary>
	/// The setter acts only on a change, and then shows or hides the spinner and the scroll-list
	/// overlay together with the rotation flag.
	/// </summary>
	public bool loadingNow {
		get { return _rotateLoader; }
		set { 
			if (value != _rotateLoader) {
				_rotateLoader = value;
				UnityUtils.SetVisible (loadingSymbol.gameObject, value);
				UnityUtils.SetVisible (scrollListOverlay, value);
			}
		}
	}
	
	void Update ()
	{
		if (_rotateLoader) {
			// Turns the spinner by a fixed step each frame while loading.
			loadingSymbol.RotateAroundLocal (new Vector3 (0, 0, -1), rotationSpeed);
		}
	}


}

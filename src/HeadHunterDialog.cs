/*
 * An event screen for a daily boss mission block. After the base setup of _gameEvent, Initialize
 * builds the mission block from block 0 of the HeadHunter specific, plus a start button, a boss
 * preview, a token preview, one reward slot per mission and the day label. It then subscribes
 * UpdateTimer to a 300 ms realtime tick and calls Handle_DifficultyChanged once to fill rewards,
 * missions and bounty for the current sub-tier difficulty. Tapping a boss updates the previews and
 * the button, and the button starts the battle only for an unlocked boss. OnDestroy removes the
 * timer subscription.
 */
using System.Collections.Generic;
using Zenmetor.CoreComponentsLib;
using Zenmetor.Localization;
using UnityEngine;
using System;

public class HeadHunterDialog : AbstractEventDialog
{
	public Transform missionBlockPlace;
	public Transform rightButtonPlaceholder;
	public Transform bossButtonPlaceholder;
	public Transform tokenViewPlaceholder;

	public UIAnimationCurves startAnimation;

	public SpriteText dayOfWeekLabel;
	public SpriteText timeLeftLabel;
	public UISpritesAlligner rewardsAlligner;
	public SpriteText rewardsLabel;

	/// <summary>
	/// Static, so it outlives any single dialog. UpdateRewards clears it after its first use, so
	/// the reveal animation and bonus popup happen for one entry only.
	/// </summary>
	public static bool showAlphaAnimation = false;

	private MissionBlockElement _blockElement;

	private BossButton _bossPreviewButton;
	private ReferenceView _tokensPreview;
	private CustomButton _rightButton;
	private List<HeadHunterRewardItem> _rewardsViews = new List<HeadHunterRewardItem>();
	/// <summary>
	/// The day recorded at open. UpdateTimer compares against it, so after the day rolls over the
	/// label shows expiry instead of counting toward the new day's midnight.
	/// </summary>
	private DayOfWeek _startedDayOfWeek;

	protected override string GetPrefabName()
	{
		return "HeadHunterDialog";
	}

	public static HeadHunterDialog ShowDialog(App app, GameEvent gameEvent)
	{
		HeadHunterDialog dlg = AbstractDialog.ShowDialog(app, "HeadHunterDialog") as HeadHunterDialog;
		dlg.Initialize(gameEvent);
		return dlg;
	}

    protected override void Initialize(GameEvent gameEvent)
    {
        base.Initialize(gameEvent);

        // Only block 0 is used, here and in UpdateMissions.
        var block = _gameEvent.GetSpecific<HeadHunterEventSpecific>().GetBlocks()[0];

		_blockElement = AssetBundlesUtils.LoadAndInstantiateUIPrefab<MissionBlockElement>(missionBlockPlace);
		_blockElement.OnBossButtonTaped += Handle_BossButtonPressed;
		_blockElement.OnBossInfoButtonTaped += Handle_BossInfoTapped;
		_blockElement.SetContent(block);

		// Created with empty text; the bounty update sets its colour and text from the selected
		// boss's state.
		_rightButton = CustomButton.CreateButton(CustomButton.Size.large, CustomButton.Colour.GREEN, string.Empty, "right", rightButtonPlaceholder);
		_rightButton.OnButtonPressed += Handle_RightButtonPressed;

		_bossPreviewButton = AssetBundlesUtils.LoadAndInstantiateUIPrefab<BossButton>(bossButtonPlaceholder);
		_bossPreviewButton.transform.localScale = Vector3.one;
		// The preview button is always drawn unlocked and unselected; only its mission changes.
		_bossPreviewButton.SetState(BossButton.State.UNLOCKED);
		_bossPreviewButton.selected = false;

		_tokensPreview = ReferenceView.Create(tokenViewPlaceholder);
		_tokensPreview.transform.localScale = Vector3.one;

        _startedDayOfWeek = TimeHelper.GetCurrentDayOfTheWeek();
        // The key is built from the enum name, e.g. DayOfWeek.Monday gives "IDS_ON_Monday".
        var dayOfWeekString = Strings.GetString("IDS_ON_" + _startedDayOfWeek.ToString());
		dayOfWeekLabel.Text = Strings.GetStringFormat("IDS_HEAD_HUNTER_DAYOFWEEK_MISSION", dayOfWeekString);
		dayOfWeekLabel.Scale();

		// One empty slot is made per mission, and UpdateRewards fills them. With 3 missions there
		// are 3 slots, so any postponed rewards past the third are not shown.
		for (var i = 0; i < block.missions.Count; i++)
		{
            var rewardItem = AssetBundlesUtils.LoadAndInstantiateUIPrefab<HeadHunterRewardItem>();
			rewardItem.SetContent(null);
			rewardsAlligner.AddObject(rewardItem.gameObject);
			_rewardsViews.Add(rewardItem);
			rewardItem.transform.localScale = Vector3.one;
		}

		// Removed again in OnDestroy; without that, the application singleton would keep calling
		// UpdateTimer on a destroyed dialog.
		UnityApplication.Instance().OnRealtimeUpdate300Ms += UpdateTimer;
		// Called directly once, so the first content matches the current difficulty before any
		// change event arrives.
		Handle_DifficultyChanged(_gameEvent.GetSpecific().subTierDifficulty);

		startAnimation.CollectElements();
		startAnimation.Play();
	}

	private void Handle_BossButtonPressed(BossButton bossButton)
	{
		_bossPreviewButton.SetMission(bossButton.mission);

		// The token preview comes from the boss's first battle. The loot currency that matches the
		// event's first currency is multiplied by the multiplier for the current sub-tier and
		// rounded up, e.g. 10 × 1.25 = 12.5 becomes 13. If no currency matches, the previous
		// preview stays.
		var bossBattleRef = bossButton.mission.Battles(0);

		foreach (var rewardCurrency in bossBattleRef.lootConf.lootCurrencies)
		{
			if (rewardCurrency.refId == _gameEvent.eventRef.eventCurrencies[0])
			{
				float multiplier = _gameEvent.eventRef.currencyMultipliers[_gameEvent.GetSpecific().subTierDifficulty];
				_tokensPreview.SetReference(rewardCurrency.GetReference(), Mathf.CeilToInt(rewardCurrency.amount*multiplier));
				break;
			}
		}

		// Only UNLOCKED gets the green start label. LOCKED and COMPLETE are both black, each with
		// its own text, and Handle_RightButtonPressed ignores them.
		switch (bossButton.state)
		{
			case BossButton.State.LOCKED:
				_rightButton.colour = CustomButton.Colour.BLACK;
				_rightButton.SetText(Strings.GetString("IDS_HEADHUNTER_LOCKED_BUTTON"));
				break;
			case BossButton.State.UNLOCKED:
				_rightButton.colour = CustomButton.Colour.GREEN;
				_rightButton.SetText(Strings.GetString("IDS_HEADHUNTER_START_BUTTON"));
				break;
			case BossButton.State.COMPLETE:
				_rightButton.colour = CustomButton.Colour.BLACK;
				_rightButton.SetText(Strings.GetString("IDS_HEADHUNTER_COMPLETE_BUTTON"));
				break;
		}
	}

	private void Handle_RightButtonPressed()
	{
		// The block's current button must be UNLOCKED and IsEventValid must pass, otherwise the
		// press does nothing.
		if (_blockElement.currentButton.state == BossButton.State.UNLOCKED && IsEventValid())
		{
            CloseDialog();

			var battleRefId = _blockElement.currentButton.mission.Battles(0).id;
			var eventBattleInfo = new BattleTransitionInfo();
			eventBattleInfo.isEvent = true;
			eventBattleInfo.eventDifficulty = _gameEvent.GetSpecific().subTierDifficulty;
			// Loot is postponed for every boss except the last one in the block.
			eventBattleInfo.possibleLootPosponed = !_blockElement.currentButtonIsLast;

            var action = new MapAction_EnterBattle(_app.mapCtx, new BattleInfo(battleRefId), _blockElement.currentButton.mission, eventBattleInfo);
			action.Start();
		}
	}

	protected override void Handle_DifficultyChanged(int newDifficulty)
	{
		// The base handling runs first. The missions are reloaded before UpdateBounty, which reads
		// _blockElement.currentButton afterwards.
		base.Handle_DifficultyChanged(newDifficulty);
		UpdateRewards();
		UpdateMissions();
		UpdateBounty(_blockElement.currentButton);
	}

	private void Handle_BossInfoTapped(BossButton bossButton)
	{
		BossInfoDialog.ShowDialog(_app, bossButton.mission);
	}

	private void UpdateTimer()
	{
        if (TimeHelper.GetCurrentDayOfTheWeek() == _startedDayOfWeek)
		{
            // Counts down to 23:59:59 of the current day. At 21:30:00 the remaining span is
            // 2:29:59, shown as "02h29m". At 23:10:00 it is 0:49:59, shown as "49m59s".
            var endOfCurrentDay = new DateTime(TimeHelper.GetCurrentTime().Year, TimeHelper.GetCurrentTime().Month, TimeHelper.GetCurrentTime().Day, 23, 59, 59);
            var timeRemaining = endOfCurrentDay - TimeHelper.GetCurrentTime();
			if (timeRemaining.Hours > 0)
				timeLeftLabel.Text = Strings.GetStringFormat("{0:D2}h{1:D2}m", timeRemaining.Hours, timeRemaining.Minutes);
			else
				timeLeftLabel.Text = Strings.GetStringFormat("{0:D2}m{1:D2}s", timeRemaining.Minutes, timeRemaining.Seconds);
		}
		else
		{
			timeLeftLabel.Text = Strings.GetString("IDS_HEADHUNTER_CURRENT_DAY_TIME_EXPIRED");
		}
		timeLeftLabel.Scale();
	}

	private void UpdateRewards()
	{
		rewardsLabel.Text = Strings.GetString("IDS_HEADHUNTER_REWARDS");

		// Every slot is emptied and its mark reset first, so slots from a previous difficulty
		// don't keep stale rewards.
		foreach (var rewardItemView in _rewardsViews)
		{
			rewardItemView.SetContent(null);
			rewardItemView.mark.Reset();
		}

        // The postponed reward lists are indexed by sub-tier difficulty.
        var postponedRewards = _app.coreCtx.player.GetPostponedRewards()[_gameEvent.GetSpecific().subTierDifficulty];
		// The pending list is shown if it has entries. Otherwise the saved list is shown with the
		// all-rewards label and marks. If both are empty, the slots stay empty under the default
		// label.
		if (postponedRewards.list.Count != 0)
		{
			for (int i = 0; i < postponedRewards.list.Count; i++)
			{
				// Entries beyond the number of slots are dropped.
				if (i >= _rewardsViews.Count)
					break;

				// When the flag is set, only the newest (last) entry animates in, and a bonus
				// dialog opens for it. Runic and regular items pass amount 0, while currencies
				// pass their amount.
				if (i == postponedRewards.list.Count - 1 && showAlphaAnimation)
				{
					_rewardsViews[i].SetContentAnimationaly(postponedRewards.list[i]);
					showAlphaAnimation = false;

					var newestReward = postponedRewards.list[i];
					if (newestReward.IsItem())
					{
						var itemRef = Reference.GetIItemRef(newestReward.id);
						if (itemRef.IsRunic())
							BonusDeliveringDialog.ShowDialog(_app, itemRef.GetRunicRef(), 0, Strings.GetString("IDS_HH_BONUS_REWARD_TITLE"), Strings.GetString("IDS_HH_BONUS_REWARD_BUTTON"), Strings.GetString("IDS_HH_BONUS_REWARD_ADDITIONAL"));
						else
							BonusDeliveringDialog.ShowDialog(_app, itemRef.GetItemRef(), 0, Strings.GetString("IDS_HH_BONUS_REWARD_TITLE"), Strings.GetString("IDS_HH_BONUS_REWARD_BUTTON"), Strings.GetString("IDS_HH_BONUS_REWARD_ADDITIONAL"));
					}
					else if (newestReward.IsCurrency())
					{
						BonusDeliveringDialog.ShowDialog(_app, Reference.Get<BaseCurrencyRef>(newestReward.id), newestReward.amount, Strings.GetString("IDS_HH_BONUS_REWARD_TITLE"), Strings.GetString("IDS_HH_BONUS_REWARD_BUTTON"), Strings.GetString("IDS_HH_BONUS_REWARD_ADDITIONAL"));
					}
				}
				else
				{
					_rewardsViews[i].SetContent(postponedRewards.list[i]);
				}
			}
		}
		else if (postponedRewards.listInSave.Count != 0)
		{
            rewardsLabel.Text = _app.coreCtx.gameEventManager.currentDayLast ? 
                    Strings.GetString("IDS_HEADHUNTER_ALL_REWARDS_LASTDAY") : 
                    Strings.GetString("IDS_HEADHUNTER_ALL_REWARDS");
            rewardsLabel.Scale();

            if (postponedRewards.showPostponedRewardsAnimation)
			{
				// The one-time animation flag is cleared and a core save is requested.
				postponedRewards.showPostponedRewardsAnimation = false;
				_app.saveFlags.Set(SaveManager.SaveType.Core);
			}

			for(var i = 0; i < postponedRewards.listInSave.Count; i++)
			{
				if (i >= _rewardsViews.Count)
					break;

				_rewardsViews[i].SetContent(postponedRewards.listInSave[i]);
				// When the flag is set, only the first saved slot gets a 0.1 animation start, and
				// the flag is then cleared; every other slot gets 0.
				if (showAlphaAnimation)
				{
					_rewardsViews[i].mark.StartAnimation(0.1f);
					showAlphaAnimation = false;
				}
				else
					_rewardsViews[i].mark.StartAnimation(0);
			}
		}
		rewardsLabel.Scale();
	}

	private void UpdateMissions()
	{
		// Reloads block 0 so the buttons reflect the current difficulty.
		_blockElement.SetContent(_gameEvent.GetSpecific<HeadHunterEventSpecific>().GetBlocks()[0]);
	}

	private void UpdateBounty(BossButton bossButton)
	{
		// The same steps as Handle_BossButtonPressed, run for the given button during difficulty
		// changes.
		_bossPreviewButton.SetMission(bossButton.mission);

		var bossBattleRef = bossButton.mission.Battles(0);

		foreach (var rewardCurrency in bossBattleRef.lootConf.lootCurrencies)
		{
			if (rewardCurrency.refId == _gameEvent.eventRef.eventCurrencies[0])
			{
				float multiplier = _gameEvent.eventRef.currencyMultipliers[_gameEvent.GetSpecific().subTierDifficulty];
				_tokensPreview.SetReference(rewardCurrency.GetReference(), Mathf.CeilToInt(rewardCurrency.amount*multiplier));
				break;
			}
		}

		switch (bossButton.state)
		{
			case BossButton.State.LOCKED:
				_rightButton.colour = CustomButton.Colour.BLACK;
				_rightButton.SetText(Strings.GetString("IDS_HEADHUNTER_LOCKED_BUTTON"));
				break;
			case BossButton.State.UNLOCKED:
				_rightButton.colour = CustomButton.Colour.GREEN;
				_rightButton.SetText(Strings.GetString("IDS_HEADHUNTER_START_BUTTON"));
				break;
			case BossButton.State.COMPLETE:
				_rightButton.colour = CustomButton.Colour.BLACK;
				_rightButton.SetText(Strings.GetString("IDS_HEADHUNTER_COMPLETE_BUTTON"));
				break;
		}
	}

	public override void CloseDialog()
	{
		startAnimation.Play(-1); 
		// The close is deferred until the -1 play of startAnimation finishes.
		startAnimation.OnFinish += base.CloseDialog;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unsubscribes only while the UnityApplication singleton is still initialized, so
		// Instance() isn't called when it isn't.
		if (UnityApplication.IsInitialized())
			UnityApplication.Instance().OnRealtimeUpdate300Ms -= UpdateTimer;
	}
}

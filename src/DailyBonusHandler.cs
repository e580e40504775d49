using System;
using System.Collections.Generic;

/// <summary>
/// The daily bonus: a reward for each day the game is played in a row, shown in cycles of STEP
/// days.
/// </summary>
public static class DailyBonusHandler
{
	public const int STEP = 7;

	/// <summary>
	/// Watches the app coming back from the background, since a new day can begin while it is
	/// away; the map intro checks the bonus on its own.
	/// </summary>
	public static void Start()
	{
		UnityApplication.Instance().OnAppPause += OnSuspend;
	}

	public static void Finish()
	{
		UnityApplication.Instance().OnAppPause -= OnSuspend;
	}

	/// <summary>
	/// On resume, offers the bonus that became due, but only on the map with nothing loading and
	/// outside the tutorial.
	/// </summary>
	private static void OnSuspend(bool suspend)
	{
		if (suspend || !App.IsInitialized())
			return;

		App app = App.Instance();
		if (app.atMap && !app.loadingNow && !app.coreCtx.isTutorial)
		{
			TryOpenDialog(app.coreCtx);
		}
	}

	/// <summary>
	/// The dialog offering today's bonus while it waits for its collect button.
	/// </summary>
	private static DailyBonusDialog _openDialog;

	/// <summary>
	/// Shows today's bonus when it is due; true when a dialog was opened. The day is told by the
	/// trusted clock: the bonus is due once its date has passed the date the last one was taken,
	/// and it is the next day's when that was yesterday, else the first day's again. Past the last
	/// day the last STEP days come round again.
	/// </summary>
	public static bool TryOpenDialog(CoreContext core)
	{
		if (_openDialog != null || !App.IsServerTimeAvailable())
			return false;

		DateTime today = App.GetTrustedLocalTime().Date;
		DateTime lastDay = core.analytics.lastDBSavedTime.Date;
		if (lastDay >= today)
			return false;

		List<DailyBonusReward> rewards = GetRewards();
		if (rewards.Count == 0)
			return false;

		int day = lastDay == today.AddDays(-1) ? core.analytics.daysCounter + 1 : 1;
		if (day > rewards.Count)
			day = Math.Max(1, rewards.Count - STEP + 1);

		DailyBonusReward reward = rewards[day - 1];
		_openDialog = DailyBonusDialog.ShowDialog(core.app, rewards, day);
		_openDialog.OnDialogClosed += () => _openDialog = null;
		_openDialog.OnCollectButtonPressedEvent = () =>
		{
			GiveReward(core, reward);
			core.analytics.daysCounter = day;
			core.analytics.lastDBSavedTime = App.GetTrustedLocalTime();
			core.app.Save(SaveManager.SaveType.Core);
			core.app.gameNotifications.ResetLocalNotifications();
			DailyBonusRewardDialog.ShowDialog(core.app, reward, day);
		};
		return true;
	}

	/// <summary>
	/// The bonuses of the days in a row, the first day's first.
	/// </summary>
	private static List<DailyBonusReward> GetRewards()
	{
		List<DailyBonusRef> refs = new List<DailyBonusRef>(Reference.GetList<DailyBonusRef>());
		refs.Sort((a, b) => a.day.CompareTo(b.day));
		return refs.ConvertAll(r => r.GetReward());
	}

	/// <summary>
	/// Gives the bonus to the player. A box bonus is a free opening of the player's box of that
	/// kind (of one of the store's boxes for the random box), opened from the store or the
	/// inventory.
	/// </summary>
	private static void GiveReward(CoreContext core, DailyBonusReward reward)
	{
		switch (reward.type)
		{
		case DailyBonusReward.Type.SoftCurrency:
			core.player.soft += reward.amount;
			GameAnalytics.Log_CURRENCY_FAUCET(GameAnalytics.FAUCET.DailyBonus, "soft", reward.amount, string.Empty);
			break;
		case DailyBonusReward.Type.HardCurrency:
			GWalletHelper.AddCurrency(reward.amount, "CREDIT_IN_GAME_AWARD", "Daily bonus");
			GameAnalytics.Log_CURRENCY_FAUCET(GameAnalytics.FAUCET.DailyBonus, "hard", reward.amount, string.Empty);
			break;
		case DailyBonusReward.Type.MysteryBox:
			AddFreeBoxOpening(core, Reference.Get<BoxRef>(reward.id));
			break;
		case DailyBonusReward.Type.RandomMysteryBox:
			List<BoxRef> storeBoxes = new List<BoxRef>();
			foreach (ShopConfigGroup.Reference itemRef in core.app.uiCtx.shopConfig.groups[(int)ShopGroup.BOXES].itemRefs)
			{
				BoxRef boxRef = Reference.Find<BoxRef>(itemRef.item.id);
				if (boxRef != null && BoxRef.IsStoreBoxType(boxRef.type))
					storeBoxes.Add(boxRef);
			}
			AddFreeBoxOpening(core, storeBoxes[UnityEngine.Random.Range(0, storeBoxes.Count)]);
			break;
		case DailyBonusReward.Type.Element:
			core.AddCurrencyWithAnalytics(reward.amount, reward.id, GameAnalytics.FAUCET.DailyBonus, string.Empty);
			break;
		case DailyBonusReward.Type.HeroPack:
			core.AddHero(Reference.Get<HeroPackRef>(reward.id), false);
			break;
		case DailyBonusReward.Type.Item:
			core.AddItemToInventory(reward.id, "DailyBonus", true);
			break;
		}
		core.app.saveFlags.Set(SaveManager.SaveType.Core);
	}

	private static void AddFreeBoxOpening(CoreContext core, BoxRef boxRef)
	{
		Box box = null;
		foreach (Box existedBox in core.boxes)
		{
			if (existedBox.GetReference() == boxRef)
			{
				box = existedBox;
				break;
			}
		}
		if (box == null)
		{
			box = new Box(boxRef);
			core.entities.Add(box);
		}
		++box.freePurchases;
	}

	/// <summary>
	/// Adds the local notifications reminding of the coming bonuses.
	/// </summary>
	public static void AddDailyBonusNotifications(CoreContext core, List<GameNotifications.LocalNotification> notifications)
	{
		// One reminder after each of the configured numbers of days away.
		foreach (int days in core.app.conf.player.dailyBonusLocalNotificationsDays)
		{
			notifications.Add(new GameNotifications.LocalNotification(TimeSpan.FromDays(days), Zenmetor.Localization.Strings.GetString("IDS_LN_DAILY_BONUS"), LocalNotificationType.DAILY_BONUS));
		}
	}
}

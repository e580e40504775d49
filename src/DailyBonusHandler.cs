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
	/// Shows today's bonus when it is due; true when a dialog was opened.
	/// </summary>
	public static bool TryOpenDialog(CoreContext core)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Adds the local notifications reminding of the coming bonuses.
	/// </summary>
	public static void AddDailyBonusNotifications(CoreContext core, List<GameNotifications.LocalNotification> notifications)
	{
		// One reminder after each of the configured numbers of days away.
		foreach (int days in core.app.conf.player.dailyBonusLocalNotificationsDays)
		{
			notifications.Add(new GameNotifications.LocalNotification(System.TimeSpan.FromDays(days), Zenmetor.Localization.Strings.GetString("IDS_LN_DAILY_BONUS"), LocalNotificationType.DAILY_BONUS));
		}
	}
}

using System.Collections.Generic;

/// <summary>
/// The daily bonus: a reward for each day the game is played in a row, over BONUS_DAYS days shown
/// in cycles of STEP days.
/// </summary>
public static class DailyBonusHandler
{
	public const int BONUS_DAYS = 15;
	public const int STEP = 7;

	public static void Start()
	{
		throw new System.NotImplementedException();
	}

	public static void Finish()
	{
		throw new System.NotImplementedException();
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
		throw new System.NotImplementedException();
	}
}

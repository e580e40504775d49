/// <summary>
/// The offer wall: opening it, the game's periodic check, and reporting completed actions.
/// </summary>
public static class TapjoyHandler
{
	/// <summary>
	/// Opens the offer wall, where the player earns hard currency for offers.
	/// </summary>
	public static void OpenTapjoyInterface(App app)
	{
		Zenmetor.Plugins.AAds.Advertising.LaunchGetFreeCredits();
	}

	/// <summary>
	/// Hands out the points earned on the offer wall as hard currency, once the tutorial is over,
	/// and tells the player.
	/// </summary>
	public static void Handle_GameUpdate(App app)
	{
		if (app.coreCtx.isTutorial)
			return;

		int points = AAds.Tapjoy.TakeEarnedPoints();
		if (points != 0)
		{
			app.coreCtx.player.hard += points;
			app.Save(SaveManager.SaveType.Core);
			IAPDeliveredDialog.ShowTapJoyDialog(app, "hard", points);
		}
	}

	/// <summary>
	/// Reports the tutorial's completion as a pay-per-action.
	/// </summary>
	public static void ActionComplete()
	{
		AAds.Tapjoy.ActionComplete(AJavaTools.Properties.GetProperty("TAPJOY_PPA_TUTORIAL_COMPLETE", null));
	}
}

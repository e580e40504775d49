/// <summary>
/// The offer wall: opening it, the game's periodic check, and reporting completed actions.
/// </summary>
public static class TapjoyHandler
{
	public static void OpenTapjoyInterface(App app)
	{
		throw new System.NotImplementedException();
	}

	public static void Handle_GameUpdate(App app)
	{
		throw new System.NotImplementedException();
	}

	public static void ActionComplete()
	{
		throw new System.NotImplementedException();
	}
}

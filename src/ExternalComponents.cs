/// <summary>
/// Switches of the parts of the app that come from outside the game code.
/// </summary>
public static class ExternalComponents
{
    /// <summary>
    /// Whether to ask for the forced update; cleared when the player declines it.
    /// </summary>
    public static bool forcedUpdateNeedUpdate = true;
}

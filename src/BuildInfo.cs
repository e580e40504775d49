/// <summary>
/// Facts about the build the game runs from.
/// </summary>
public static class BuildInfo
{
    /// <summary>
    /// Version of the app bundle, as shown in the about box: the version name the device knows
    /// the installed app by.
    /// </summary>
    public static string bundleVersion
    {
        get { return AJavaTools.GameInfo.GetVersionName(); }
    }
}

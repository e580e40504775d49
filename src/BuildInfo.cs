/// <summary>
/// Facts about the build the game runs from.
/// </summary>
public static class BuildInfo
{
    /// <summary>
    /// Version of the app bundle, as shown in the about box.
    /// </summary>
    public static string bundleVersion
    {
        get { throw new System.NotImplementedException(); }
    }
}

/// <summary>
/// Text with the details of the build, shown in the about box's hidden page.
/// </summary>
public static class BuildInfoText
{
    public static string Get(bool full)
    {
        throw new System.NotImplementedException();
    }
}

/// <summary>
/// The performance class of the Android device the game runs on.
/// </summary>
public static class AndroidQualitySettings
{
    public static AndroidQuality Quality
    {
        get { throw new System.NotImplementedException(); }
    }
}

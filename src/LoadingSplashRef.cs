/// <summary>
/// Holds the texture name used for one loading-screen splash.
/// </summary>
public class LoadingSplashRef : ReferenceItem
{
	public string textureName;
	public LoadingSplashRef(string id) : base(id)
	{
	}
}

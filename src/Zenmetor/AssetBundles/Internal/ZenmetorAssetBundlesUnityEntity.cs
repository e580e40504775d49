namespace Zenmetor.AssetBundles.Internal
{
	/// <summary>
	/// The component that UnityEntity.Instance puts on the library's host object; the library's
	/// coroutines run on it.
	/// </summary>
	public class ZenmetorAssetBundlesUnityEntity : UnityEntity
	{
	}
}

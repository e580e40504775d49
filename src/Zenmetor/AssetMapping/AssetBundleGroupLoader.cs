namespace Zenmetor.AssetMapping
{
	/// <summary>
	/// Names the asset group at a project path ("Assets/Localization/Replacement/en.asset") for the
	/// AssetMapper.
	/// </summary>
	public class AssetBundleGroupLoader
	{
		private readonly string _path;

		public AssetBundleGroupLoader(string path)
		{
			_path = path;
		}
	}
}

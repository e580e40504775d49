using System.Collections.Generic;

namespace Zenmetor.AssetMapping
{
	/// <summary>
	/// Keeps the asset groups of the locale mapping: the base groups tagged as they are loaded, and
	/// the loaders of the groups laid over them. Reset empties both.
	/// </summary>
	public class AssetMapper
	{
		private static AssetMapper _instance;

		private readonly List<AssetGroup> _taggedGroups = new List<AssetGroup>();
		private readonly List<AssetBundleGroupLoader> _loaders = new List<AssetBundleGroupLoader>();

		public static AssetMapper Instance
		{
			get { return _instance ?? (_instance = new AssetMapper()); }
		}

		public void Reset()
		{
			_taggedGroups.Clear();
			_loaders.Clear();
		}

		/// <summary>
		/// A group that did not load (null) is not tagged.
		/// </summary>
		public void TagGroup(AssetGroup group)
		{
			if (group != null)
			{
				_taggedGroups.Add(group);
			}
		}

		public void AddGroup(AssetBundleGroupLoader loader)
		{
			_loaders.Add(loader);
		}
	}
}

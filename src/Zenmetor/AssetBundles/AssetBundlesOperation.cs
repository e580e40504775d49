using UnityEngine;
using System;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// Used to pass around an AssetBundleRequest, or an asset that is already loaded, together with callbacks
	/// that receive the resulting UnityEngine.Object.
	/// </summary>
	public class AssetBundlesOperation : AssetBundlesOperation<UnityEngine.Object>
	{
		/// <summary>
		/// Wraps a pending request; the callbacks get the loaded object once the request completes.
		/// </summary>
		public AssetBundlesOperation (AssetBundleRequest assetBundleRequest, params Action<UnityEngine.Object>[] callbacks) : base (assetBundleRequest, callbacks)
		{
		}

        /// <summary>
        /// Wraps an asset that is already loaded, so no request has to be waited on.
        /// </summary>
        public AssetBundlesOperation(UnityEngine.Object asset, params Action<UnityEngine.Object>[] callbacks) : base(asset, callbacks)
		{
		}
	}
}

using System;
using System.Collections;
using UnityEngine;
using Zenmetor.AssetBundles.Internal;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// An AssetBundleRequest, or an asset that is already loaded, with callbacks that receive the
	/// resulting asset as T. An asset already loaded is handed to the callbacks at once; a pending
	/// request is waited on by a coroutine on the library's host object, and the callbacks get its
	/// asset when it is done.
	/// </summary>
	public class AssetBundlesOperation<T> where T : UnityEngine.Object
	{
		private readonly Action<T>[] _callbacks;

		public AssetBundlesOperation(AssetBundleRequest assetBundleRequest, params Action<T>[] callbacks)
		{
			_callbacks = callbacks;
			UnityEntity.Instance.StartCoroutine(WaitForRequest(assetBundleRequest));
		}

		public AssetBundlesOperation(T asset, params Action<T>[] callbacks)
		{
			_callbacks = callbacks;
			Complete(asset);
		}

		private IEnumerator WaitForRequest(AssetBundleRequest assetBundleRequest)
		{
			while (!assetBundleRequest.isDone)
			{
				yield return null;
			}
			Complete(assetBundleRequest.asset as T);
		}

		private void Complete(T asset)
		{
			if (_callbacks == null)
			{
				return;
			}
			foreach (Action<T> callback in _callbacks)
			{
				if (callback != null)
				{
					callback(asset);
				}
			}
		}
	}
}

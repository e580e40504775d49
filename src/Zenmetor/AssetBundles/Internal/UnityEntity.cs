/*
 * Supplies one shared component instance: it reuses the object found by name in the scene, or else
 * creates that object, keeps it across scene loads and starts the component disabled.
 */
using UnityEngine;

namespace Zenmetor.AssetBundles.Internal
{
	public class UnityEntity : MonoBehaviour
	{

		#region Singleton Methods

		private static UnityEntity m_instance = null;

		public static UnityEntity Instance
		{
			get
			{
				// The instance is cached after the first lookup, so later calls skip the name
				// search.
				if (m_instance != null) { return m_instance; }

				GameObject gameObject = GameObject.Find("Zenmetor.AssetBundles GameObject");
				if (gameObject != null) 
				{
					m_instance = gameObject.GetComponent<ZenmetorAssetBundlesUnityEntity> ();
					return m_instance;
				}
				gameObject = new GameObject("Zenmetor.AssetBundles GameObject");
				gameObject.AddComponent<ZenmetorAssetBundlesUnityEntity> ();
				DontDestroyOnLoad (gameObject);
				m_instance = gameObject.GetComponent<ZenmetorAssetBundlesUnityEntity> ();
                // By default, use NO GUI or other messiness:
                m_instance.useGUILayout = false;
				// A disabled component gets no per-frame Update calls from Unity.
				m_instance.enabled = false;
				return m_instance;  
			}
		}

		#endregion
	}
}

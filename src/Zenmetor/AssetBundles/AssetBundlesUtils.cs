using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads the game's assets by their project paths ("Assets/Configs/TextAssets/appConf",
/// "Assets/Prefabs/UI/TopBar", ...), mostly given without extension, through the engine's
/// Resources, which reads them from the files under Assets/. A missing text asset loads as null;
/// missing art is what the engine gives for it.
/// </summary>
public static class AssetBundlesUtils
{
	/// <summary>
	/// An asset of any type; with no file for the path it is null, as the type to stand in for it
	/// is unknown.
	/// </summary>
	public static Object Load(string path)
	{
		return Exists(path) ? Resources.Load(path) : null;
	}

	public static TextAsset LoadTextAsset(string path)
	{
		return Load(path, typeof(TextAsset)) as TextAsset;
	}

	public static TextAsset LoadXmlTextAsset(string path)
	{
		return Load(path, typeof(TextAsset)) as TextAsset;
	}

	/// <summary>
	/// The raw bytes of the text asset path + name (the callers' store data is gzip-compressed),
	/// or null when there is no such asset.
	/// </summary>
	public static byte[] LoadXmlTextBytes(string path, string name)
	{
		TextAsset asset = LoadXmlTextAsset(path + name);
		return asset == null ? null : asset.bytes;
	}

	public static Texture LoadTexture(string path)
	{
		return Load(path, typeof(Texture)) as Texture;
	}

	public static GameObject LoadPrefab(string path)
	{
		return Load(path, typeof(GameObject)) as GameObject;
	}

	/// <summary>
	/// A new instance of the prefab; the prefab must exist.
	/// </summary>
	public static GameObject LoadAndInstantiatePrefab(string path)
	{
		return (GameObject)Object.Instantiate(LoadPrefab(path));
	}

	/// <summary>
	/// Like LoadAndInstantiatePrefab, but a missing prefab gives null instead of failing.
	/// </summary>
	public static GameObject CheckLoadAndInstantiatePrefab(string path)
	{
		GameObject prefab = LoadPrefab(path);
		return prefab == null ? null : (GameObject)Object.Instantiate(prefab);
	}

	/// <summary>
	/// The texture, or null when it is missing or not a Texture2D. Textures are shared assets, so
	/// the loaded one is handed out.
	/// </summary>
	public static Texture2D CheckLoadAndInstantiateTexture(string path)
	{
		return LoadTexture(path) as Texture2D;
	}

	/// <summary>
	/// Instantiates the UI prefab named after T (App.uiPath + T's name) and returns its T. With a
	/// parent, the instance is made its child and keeps its local transform.
	/// </summary>
	public static T LoadAndInstantiateUIPrefab<T>(Transform parent = null) where T : Component
	{
		GameObject instance = LoadAndInstantiatePrefab(App.uiPath + typeof(T).Name);
		if (parent != null)
		{
			Vector3 localPosition = instance.transform.localPosition;
			Quaternion localRotation = instance.transform.localRotation;
			Vector3 localScale = instance.transform.localScale;
			instance.transform.parent = parent;
			instance.transform.localPosition = localPosition;
			instance.transform.localRotation = localRotation;
			instance.transform.localScale = localScale;
		}
		return instance.GetComponent<T>();
	}

	private static Object Load(string path, System.Type type)
	{
		return Resources.Load(path, type);
	}

	/// <summary>
	/// Whether a file is there for the project path: the exact name, or the name with an extension.
	/// </summary>
	private static bool Exists(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return false;
		}
		string full = Path.Combine(Path.GetDirectoryName(Application.dataPath), path);
		if (File.Exists(full))
		{
			return true;
		}
		string folder = Path.GetDirectoryName(full);
		return Directory.Exists(folder) && Directory.GetFiles(folder, Path.GetFileName(full) + ".*").Length > 0;
	}
}

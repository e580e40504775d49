using UnityEngine;

/// <summary>
/// Creates the visual effects described by VFXRef entries of the reference data.
/// </summary>
public static class VFX
{
	/// <summary>
	/// A new instance of the effect's prefab.
	/// </summary>
	public static GameObject GetVFX(VFXRef vfxRef)
	{
		return GameObjectCache.Instantiate(DungeonUtils.LoadFXPrefab(vfxRef));
	}

	/// <summary>
	/// Creates the effect and attaches it under parent, at the node the reference names.
	/// </summary>
	public static void Add(Transform parent, VFXRef vfxRef)
	{
		// A reference that names no node puts the effect on parent itself.
		Transform node = string.IsNullOrEmpty(vfxRef.attachToNode) ? parent : UnityUtils.FindTransform(parent, vfxRef.attachToNode);
		GameObject prefab = DungeonUtils.LoadFXPrefab(vfxRef);
		UnityUtils.InstantiatePrefabAsChildCached(node.gameObject, prefab, prefab.name);
	}
}

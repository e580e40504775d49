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
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Creates the effect and attaches it under parent, at the node the reference names.
	/// </summary>
	public static void Add(Transform parent, VFXRef vfxRef)
	{
		throw new System.NotImplementedException();
	}
}

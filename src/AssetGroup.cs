using UnityEngine;

/// <summary>
/// Asset of the locale mapping: a group of assets that a locale lays over the base ones.
/// </summary>
public class AssetGroup : Object
{
}

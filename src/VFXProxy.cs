using UnityEngine;

/// <summary>
/// Marks a node of a model that carries the visual effect VFXId, started with the model when
/// AutoStart is set.
/// </summary>
public class VFXProxy : MonoBehaviour
{
	public bool AutoStart;
	public string VFXId;
}

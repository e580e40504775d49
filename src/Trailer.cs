using UnityEngine;

/// <summary>
/// A trail behind a moving effect: width from start to end over its time.
/// </summary>
public class Trailer : MonoBehaviour
{
	public float startWidth;
	public float endWidth;
	public float time;
	public Material trailMaterial;
}

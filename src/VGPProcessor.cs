using UnityEngine;

/// <summary>
/// Handles virtual goods purchases (VGP) offered by the ad service's content units.
/// </summary>
public class VGPProcessor : MonoBehaviour
{
	public void Initialize(App app)
	{
		throw new System.NotImplementedException();
	}
}

using UnityEngine;

/// <summary>
/// Handles virtual goods purchases (VGP) offered by the ad service's content units.
/// </summary>
public class VGPProcessor : MonoBehaviour
{
	/// <summary>
	/// The content SDK's purchase event is joined once per process, so a restart's second
	/// Initialize does not open the purchase twice.
	/// </summary>
	private static bool _purchasesJoined = false;

	/// <summary>
	/// Joins the purchases the content units start to the store dialog (PlayHavenHandler.Init),
	/// which opens them once the App is initialized.
	/// </summary>
	public void Initialize(App app)
	{
		if (!_purchasesJoined)
		{
			PlayHavenHandler.Init();
			_purchasesJoined = true;
		}
	}
}

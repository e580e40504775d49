using UnityEngine;

/// <summary>
/// Connects the IAP dialog to the billing plugin: set up with the dialog and the store key, it
/// passes the plugin's purchase events on to the dialog.
/// </summary>
public class IAPProcessor : MonoBehaviour
{
	public void Init(IAPDIalog dialog, string key)
	{
		throw new System.NotImplementedException();
	}
}

/*
 * A simple popup. InvokePopUp instantiates the StdPopUp prefab under the UI camera at its origin
 * and fills the title and description with localized strings looked up by the given keys. Pressing
 * OK raises PopUpClosed and then destroys the popup, so callers subscribe on the returned
 * instance.
 */
using UnityEngine;

public class StdPopUp : MonoBehaviour 
{	
	public ButtonProcessor okButton;
	
	public SpriteText titleSprite;
	
	public SpriteText descriptionSprite;
	
	public event System.Action PopUpClosed;
	
	//-------------------------------------------------------
	private void Start()
	{
		okButton.OnButtonPressed+=OkButtonPressed;
	}
	
	private void SetContent(string title, string description)
	{		
		titleSprite.Text = Zenmetor.Localization.Strings.GetString(title);
		descriptionSprite.Text = Zenmetor.Localization.Strings.GetString(description);
	}	
	
	private void OkButtonPressed()
	{		
		LangUtils.InvokeEvent(PopUpClosed);	
		// The event fires before Destroy, while the object still exists.
		GameObject.Destroy(gameObject);
	}
	
	// Static part
	//--------------------------------------------------------------------------
	public static StdPopUp InvokePopUp (string title, string description)
	{		
		GameObject newObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath+"StdPopUp");
		newObject.transform.parent=App.Instance().uiCamera.transform;
		newObject.transform.localPosition = Vector3.zero;
		
		StdPopUp popUp = newObject.GetComponent<StdPopUp>();
		
		popUp.SetContent(title, description);
		
		return popUp;
	}
}

/*
 * Turns taps on the attached UIButton into an OnButtonPressed event carrying this component's data
 * string. Every other pointer event is ignored.
 */
using UnityEngine;

[RequireComponent (typeof(UIButton))]
public class StringButtonProcessor : MonoBehaviour 
{
	private UIButton _uiButton;
	public string data = string.Empty;
	
	public Vector2 size
	{
		get{ return new Vector2(_uiButton.width, _uiButton.height); }
	}
	
	public event System.Action<string> OnButtonPressed;
	
	//-------------------------------------------------------
	public void Awake()
	{
		_uiButton = GetComponent<UIButton>();
		
		// The delegate is registered in Awake, so it is in place before any Start runs.
		_uiButton.AddInputDelegate(ButtonTaped);
	}
	
	protected void ButtonTaped(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			LangUtils.InvokeEvent<string>(OnButtonPressed, data);
		}
	}
}

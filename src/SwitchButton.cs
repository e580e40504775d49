/*
 * A two-state toggle. Each tap flips switchedON, which shows the matching on or off text, plays
 * the ON or OFF animation, and then raises OnButtonSwitched with the new state.
 */
using UnityEngine;

public class SwitchButton : MonoBehaviour 
{
	public PackedSprite body;
	public ButtonProcessor button;
	public GameObject onText;
	public GameObject offText;
	
	private bool _switchedON = true;
	public bool switchedON
	{
		get{ return _switchedON; }
		set
		{
			// Setting the property refreshes the visuals even when the value does not change. The
			// initial true does not refresh them until the first assignment.
			_switchedON = value;
			UnityUtils.SetVisible(onText, _switchedON);
			UnityUtils.SetVisible(offText, !_switchedON);
			
			if(_switchedON) body.PlayAnim("ON");
			else body.PlayAnim("OFF");
		}
	}
	
	public event System.Action<bool> OnButtonSwitched;
	
	private void Start()
	{
		button.OnButtonPressed+=Handle_ButtonTap;
	}
	
	private void Handle_ButtonTap()
	{
		switchedON = !switchedON;
		LangUtils.InvokeEvent(OnButtonSwitched, switchedON);
	}
}

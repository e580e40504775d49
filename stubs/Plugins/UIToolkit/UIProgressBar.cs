// Stands in for the UI toolkit's progress bar (UIProgressBar): a control holding a fill value from 0 to 1.
using UnityEngine;

public class UIProgressBar : ControlBase
{
	[SerializeField] float _value;

	public float Value
	{
		get { return _value; }
		set { _value = Mathf.Clamp01(value); }
	}
}

// Stands in for the UI toolkit's push button (UIButton): enabled/disabled state, label text, and the
// method a tap calls by name on a script (set in the prefab).
using UnityEngine;

public class UIButton : ControlBase
{
	public enum CONTROL_STATE { NORMAL, DISABLED }

	[SerializeField] SpriteText _spriteText;

	/// <summary>The script whose method named methodToInvoke a tap calls.</summary>
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	/// <summary>An enabled button hands the event to its input delegates; on a tap it also invokes methodToInvoke on scriptWithMethodToInvoke.</summary>
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled) return;
		base.OnInput(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && scriptWithMethodToInvoke != null)
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
	}

	/// <summary>DISABLED disables the control and NORMAL enables it.</summary>
	public void SetControlState(CONTROL_STATE s, bool suppressTransitions = false)
	{
		controlIsEnabled = s != CONTROL_STATE.DISABLED;
	}

	/// <summary>The label: the SpriteText on the button's object or a child, made as a child when there is none.</summary>
	public SpriteText spriteText
	{
		get
		{
			if (_spriteText == null) _spriteText = GetComponentInChildren<SpriteText>();
			if (_spriteText == null)
			{
				GameObject go = new GameObject("text");
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				_spriteText = go.AddComponent<SpriteText>();
			}
			return _spriteText;
		}
	}

	public string Text { get { return spriteText.Text; } set { spriteText.Text = value; } }
}

// Stands in for the UI toolkit's push button (UIButton): control state, label text, and the script method
// it calls by name (scriptWithMethodToInvoke / methodToInvoke / whenToInvoke) besides its delegates.
using System.Reflection;
using UnityEngine;

public class UIButton : ControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	/// <summary>Script whose method named methodToInvoke is called when the pointer event whenToInvoke arrives.</summary>
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;

	[SerializeField] CONTROL_STATE _state = CONTROL_STATE.NORMAL;
	[SerializeField] SpriteText _spriteText;

	public CONTROL_STATE controlState { get { return _state; } }

	/// <summary>Sets the state; DISABLED also disables the control and any other state enables it.</summary>
	public void SetControlState(CONTROL_STATE s, bool suppressTransitions = false)
	{
		_state = s;
		base.controlIsEnabled = s != CONTROL_STATE.DISABLED;
	}

	public override bool controlIsEnabled
	{
		get { return base.controlIsEnabled; }
		set { SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }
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
		set { _spriteText = value; }
	}

	public string Text { get { return spriteText.Text; } set { spriteText.Text = value; } }

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled) return;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) _state = CONTROL_STATE.ACTIVE;
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) _state = CONTROL_STATE.NORMAL;
		base.OnInput(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) RaiseValueChanged();
		if (ptr.evt == whenToInvoke) InvokeTargetMethod();
	}

	/// <summary>Calls methodToInvoke (no parameters, any access) on scriptWithMethodToInvoke.</summary>
	void InvokeTargetMethod()
	{
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (System.Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodToInvoke, flags, null, System.Type.EmptyTypes, null);
			if (m != null)
			{
				try { m.Invoke(scriptWithMethodToInvoke, null); }
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return;
			}
		}
		Debug.LogWarning("UIButton " + name + ": no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
	}
}

// Stands in for the UI toolkit's shared control base: enabled state, input and drag-drop delegates, and
// SimulatePress, which stands in for a tap and runs the input delegates as the toolkit does.
using UnityEngine;

public abstract class ControlBase : PackableSprite, IUIObject, IEZDragDrop
{
	EZInputDelegate _inputDelegate;
	[SerializeField] bool _controlIsEnabled = true;

	public virtual bool controlIsEnabled { get { return _controlIsEnabled; } set { _controlIsEnabled = value; } }

	public void SetInputDelegate(EZInputDelegate del) { _inputDelegate = del; }
	public void AddInputDelegate(EZInputDelegate del) { _inputDelegate += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { _inputDelegate -= del; }

	public void OnInput(POINTER_INFO ptr) { OnInput(ref ptr); }

	/// <summary>Takes one pointer event: a disabled control ignores it, else the input delegates get it.</summary>
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled) return;
		if (_inputDelegate != null) _inputDelegate(ref ptr);
	}

	// Drag and drop: nothing here starts a drag (SimulatePress only taps), so CancelDrag has nothing to cancel
	// and the drag-drop delegates are never called.
	public bool IsDraggable { get; set; }
	public void CancelDrag() { }
	public void AddDragDropDelegate(EZDragDropDelegate del) { }
	public void RemoveDragDropDelegate(EZDragDropDelegate del) { }
	public void SetDragDropDelegate(EZDragDropDelegate del) { }

	/// <summary>
	/// Whether a touch would reach the control: its object and all parents active, the component enabled,
	/// the control enabled, and UIManager not blocking input.
	/// </summary>
	bool CanTakeInput()
	{
		return gameObject.activeInHierarchy && enabled && controlIsEnabled && !UIManager.instance.blockInput;
	}

	/// <summary>
	/// Stands in for a tap on the control at its world position: when CanTakeInput, sends PRESS then TAP
	/// to OnInput (the input delegates with a POINTER_INFO). Returns whether the tap went through.
	/// </summary>
	public bool SimulatePress()
	{
		if (!CanTakeInput()) return false;
		UIManager.instance.RecordPointerHit();
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS, devicePos = transform.position };
		OnInput(ref ptr);
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		OnInput(ref ptr);
		return true;
	}
}

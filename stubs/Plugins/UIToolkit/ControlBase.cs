// Stands in for the UI toolkit's shared control base: enabled state, input and drag-drop delegates,
// SimulatePress, which stands in for a tap and runs the input delegates as the toolkit does, and
// SimulateDrop, which stands in for a drag-and-drop of the control onto a screen point.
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

	// Drag and drop: SimulateDrop stands in for a drag of a draggable control; nothing is left to cancel
	// once it returns.
	EZDragDropDelegate _dragDropDelegate;
	public bool IsDraggable { get; set; }
	public void CancelDrag() { }
	public void AddDragDropDelegate(EZDragDropDelegate del) { _dragDropDelegate += del; }
	public void RemoveDragDropDelegate(EZDragDropDelegate del) { _dragDropDelegate -= del; }
	public void SetDragDropDelegate(EZDragDropDelegate del) { _dragDropDelegate = del; }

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

	/// <summary>
	/// Stands in for a drag of the control onto a screen point: when the control is draggable and
	/// CanTakeInput, sends PRESS to OnInput, then Begin, Update and Dropped to the drag-drop delegates
	/// with the pointer at that point. The control follows the pointer meanwhile (the UI is pixel-perfect:
	/// a world unit a pixel) and goes back to its place after the drop. Returns whether the drag went through.
	/// </summary>
	public bool SimulateDrop(Vector2 screenPoint)
	{
		if (!IsDraggable || !CanTakeInput()) return false;
		UIManager.instance.RecordPointerHit();
		Vector3 home = transform.position;
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS, devicePos = home };
		OnInput(ref ptr);
		ptr.evt = POINTER_INFO.INPUT_EVENT.DRAG;
		ptr.devicePos = new Vector3(screenPoint.x, screenPoint.y, 0f);
		foreach (EZDragDropEvent evt in new[] { EZDragDropEvent.Begin, EZDragDropEvent.Update, EZDragDropEvent.Dropped })
		{
			if (evt == EZDragDropEvent.Update) transform.position = new Vector3(screenPoint.x, screenPoint.y, home.z);
			if (_dragDropDelegate != null) _dragDropDelegate(new EZDragDropParams { evt = evt, ptr = ptr });
		}
		transform.position = home;
		return true;
	}
}

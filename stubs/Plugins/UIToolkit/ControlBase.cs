// Stands in for the UI toolkit's shared control base: enabled state, container, input / value-changed /
// drag-drop delegates, and SimulatePress / SimulateDrag, which stand in for a touch and run them as the toolkit does.
using UnityEngine;

public abstract class ControlBase : PackableSprite, IUIObject, IEZDragDrop
{
	EZInputDelegate _inputDelegate;
	EZValueChangedDelegate _changeDelegate;
	EZDragDropHelper _dragHelper;
	[SerializeField] bool _controlIsEnabled = true;

	EZDragDropHelper dragHelper { get { return _dragHelper ?? (_dragHelper = new EZDragDropHelper(this)); } }

	public virtual bool controlIsEnabled { get { return _controlIsEnabled; } set { _controlIsEnabled = value; } }

	public IUIContainer Container { get; set; }

	/// <summary>Accepts cont as container when it is this control's object or one of its parents.</summary>
	public bool RequestContainership(IUIContainer cont)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			if (cont != null && t == cont.transform)
			{
				Container = cont;
				return true;
			}
		}
		return false;
	}

	public IUIObject GetControl(ref POINTER_INFO ptr) { return this; }

	public void SetInputDelegate(EZInputDelegate del) { _inputDelegate = del; }
	public void AddInputDelegate(EZInputDelegate del) { _inputDelegate += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { _inputDelegate -= del; }
	public void SetValueChangedDelegate(EZValueChangedDelegate del) { _changeDelegate = del; }
	public void AddValueChangedDelegate(EZValueChangedDelegate del) { _changeDelegate += del; }
	public void RemoveValueChangedDelegate(EZValueChangedDelegate del) { _changeDelegate -= del; }

	public void OnInput(POINTER_INFO ptr) { OnInput(ref ptr); }

	/// <summary>Takes one pointer event: a disabled control ignores it, else the input delegates get it.</summary>
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled) return;
		if (_inputDelegate != null) _inputDelegate(ref ptr);
	}

	/// <summary>Tells the value-changed delegates that the control's value changed.</summary>
	protected void RaiseValueChanged()
	{
		if (_changeDelegate != null) _changeDelegate(this);
	}

	// Drag and drop.
	public object Data { get; set; }
	public bool IsDraggable { get; set; }
	public bool IsDragging { get { return dragHelper.isDragging; } set { dragHelper.isDragging = value; } }
	public GameObject DropTarget { get { return dragHelper.dropTarget; } set { dragHelper.dropTarget = value; } }
	public bool DropHandled { get { return dragHelper.dropHandled; } set { dragHelper.dropHandled = value; } }
	public void DragUpdatePosition(POINTER_INFO ptr) { dragHelper.Raise(EZDragDropEvent.Update, ptr); }
	public void CancelDrag() { dragHelper.CancelDrag(); }
	public void OnEZDragDrop_Internal(EZDragDropParams parms) { dragHelper.Raise(parms.evt, parms.ptr); }
	public void AddDragDropDelegate(EZDragDropDelegate del) { dragHelper.AddDragDropDelegate(del); }
	public void RemoveDragDropDelegate(EZDragDropDelegate del) { dragHelper.RemoveDragDropDelegate(del); }
	public void SetDragDropDelegate(EZDragDropDelegate del) { dragHelper.SetDragDropDelegate(del); }

	/// <summary>
	/// Whether a touch would reach the control: its object and all parents active, the component enabled,
	/// the control enabled and shown, and UIManager not blocking input.
	/// </summary>
	public bool CanTakeInput()
	{
		return gameObject.activeInHierarchy && enabled && controlIsEnabled && !IsHidden() && !UIManager.instance.blockInput;
	}

	/// <summary>
	/// Stands in for a tap on the control: when CanTakeInput, sends PRESS then TAP to OnInput (input
	/// delegates with a POINTER_INFO; for a button also the value-changed delegates and the target method).
	/// devicePos stands for the screen point (default: the control's world position). Returns whether the
	/// tap went through.
	/// </summary>
	public bool SimulatePress() { return SimulatePress(transform.position); }

	public bool SimulatePress(Vector3 devicePos)
	{
		if (!CanTakeInput()) return false;
		UIManager.instance.RecordPointerHit(this);
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS, devicePos = devicePos, targetObj = this };
		OnInput(ref ptr);
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		OnInput(ref ptr);
		return true;
	}

	/// <summary>
	/// Stands in for a touch that presses at from, moves to to and lets go there: PRESS, DRAG, RELEASE to
	/// OnInput and, for a draggable control, Begin, Update and Dropped (on dropTarget) to the drag-drop
	/// delegates. Returns whether the touch went through.
	/// </summary>
	public bool SimulateDrag(Vector3 from, Vector3 to, GameObject dropTarget = null)
	{
		if (!CanTakeInput()) return false;
		UIManager.instance.RecordPointerHit(this);
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS, devicePos = from, targetObj = this };
		OnInput(ref ptr);
		if (IsDraggable) dragHelper.Raise(EZDragDropEvent.Begin, ptr);
		ptr.evt = POINTER_INFO.INPUT_EVENT.DRAG;
		ptr.inputDelta = to - from;
		ptr.devicePos = to;
		OnInput(ref ptr);
		if (IsDraggable) dragHelper.Raise(EZDragDropEvent.Update, ptr);
		ptr.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
		ptr.inputDelta = Vector3.zero;
		OnInput(ref ptr);
		if (IsDraggable && IsDragging)
		{
			DropTarget = dropTarget;
			dragHelper.Raise(EZDragDropEvent.Dropped, ptr);
		}
		return true;
	}
}

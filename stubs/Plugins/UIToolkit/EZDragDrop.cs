// Stands in for the UI toolkit's drag-and-drop event data (EZDragDropEvent, EZDragDropParams) and the
// helper that keeps a control's drag state and drag-drop delegates (EZDragDropHelper).
using UnityEngine;

public enum EZDragDropEvent { Begin, Update, Dropped, Cancelled, CancelDone, DragEnter, DragExit }

public class EZDragDropParams
{
	public EZDragDropEvent evt;
	public IEZDragDrop dragObj;
	public POINTER_INFO ptr;

	public EZDragDropParams(EZDragDropEvent evt, IEZDragDrop dragObj, POINTER_INFO ptr)
	{
		this.evt = evt;
		this.dragObj = dragObj;
		this.ptr = ptr;
	}
}

public class EZDragDropHelper
{
	public delegate void DragDrop_InternalDelegate(EZDragDropParams parms);

	readonly IEZDragDrop _host;
	EZDragDropDelegate _dragDropDelegate;

	public bool isDragging;
	public GameObject dropTarget;
	public bool dropHandled;
	/// <summary>Position of the pointer when the drag began, and the last one seen.</summary>
	public Vector3 startPos, lastPos;

	public EZDragDropHelper(IEZDragDrop host) { _host = host; }

	public void AddDragDropDelegate(EZDragDropDelegate del) { _dragDropDelegate += del; }
	public void RemoveDragDropDelegate(EZDragDropDelegate del) { _dragDropDelegate -= del; }
	public void SetDragDropDelegate(EZDragDropDelegate del) { _dragDropDelegate = del; }

	/// <summary>Tells the drag-drop delegates about evt, keeping the drag state in step.</summary>
	public void Raise(EZDragDropEvent evt, POINTER_INFO ptr)
	{
		switch (evt)
		{
			case EZDragDropEvent.Begin: isDragging = true; dropHandled = false; startPos = lastPos = ptr.devicePos; break;
			case EZDragDropEvent.Update: lastPos = ptr.devicePos; break;
			case EZDragDropEvent.Dropped:
			case EZDragDropEvent.Cancelled: isDragging = false; lastPos = ptr.devicePos; break;
		}
		if (_dragDropDelegate != null) _dragDropDelegate(new EZDragDropParams(evt, _host, ptr));
	}

	/// <summary>Ends a drag in progress without a drop.</summary>
	public void CancelDrag()
	{
		if (!isDragging) return;
		Raise(EZDragDropEvent.Cancelled, new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.RELEASE_OFF, devicePos = lastPos });
	}
}

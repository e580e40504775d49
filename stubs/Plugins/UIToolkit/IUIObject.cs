// Stands in for the UI toolkit's control interfaces (IUIObject, IUIContainer, IUIListObject, IEZDragDrop)
// and its input, value-changed and drag-and-drop delegate types.
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZDragDropDelegate(EZDragDropParams parms);

/// <summary>A control that takes pointer input and reports value changes.</summary>
public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	string name { get; }
	bool controlIsEnabled { get; set; }
	IUIContainer Container { get; set; }
	bool RequestContainership(IUIContainer cont);
	IUIObject GetControl(ref POINTER_INFO ptr);
	void OnInput(POINTER_INFO ptr);
	void SetInputDelegate(EZInputDelegate del);
	void AddInputDelegate(EZInputDelegate del);
	void RemoveInputDelegate(EZInputDelegate del);
	void SetValueChangedDelegate(EZValueChangedDelegate del);
	void AddValueChangedDelegate(EZValueChangedDelegate del);
	void RemoveValueChangedDelegate(EZValueChangedDelegate del);
}

/// <summary>A control that holds other controls (a list item, a panel).</summary>
public interface IUIContainer : IUIObject
{
}

/// <summary>An item of a UIScrollList.</summary>
public interface IUIListObject : IUIObject
{
}

/// <summary>A control that can be dragged and dropped.</summary>
public interface IEZDragDrop
{
	object Data { get; set; }
	bool IsDraggable { get; set; }
	bool IsDragging { get; set; }
	GameObject DropTarget { get; set; }
	bool DropHandled { get; set; }
	void DragUpdatePosition(POINTER_INFO ptr);
	void CancelDrag();
	void OnEZDragDrop_Internal(EZDragDropParams parms);
	void AddDragDropDelegate(EZDragDropDelegate del);
	void RemoveDragDropDelegate(EZDragDropDelegate del);
	void SetDragDropDelegate(EZDragDropDelegate del);
}

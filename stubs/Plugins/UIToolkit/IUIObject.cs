// Stands in for the UI toolkit's control interfaces (IUIObject, IUIContainer, IUIListObject, IEZDragDrop)
// and its input, value-changed and drag-and-drop delegate types.
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZDragDropDelegate(EZDragDropParams parms);

/// <summary>A control that takes pointer input.</summary>
public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	string name { get; }
	void OnInput(POINTER_INFO ptr);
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
}

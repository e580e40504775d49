// Stands in for the UI toolkit's drag-and-drop event data (EZDragDropEvent, EZDragDropParams) and the
// internal drag-drop delegate type of its drag helper (EZDragDropHelper).

public enum EZDragDropEvent { Begin, Update, Dropped, Cancelled }

public class EZDragDropParams
{
	public EZDragDropEvent evt;
	public POINTER_INFO ptr;
}

public class EZDragDropHelper
{
	public delegate void DragDrop_InternalDelegate(EZDragDropParams parms);
}

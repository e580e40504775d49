// Stands in for the UI toolkit's pointer record (POINTER_INFO) handed to input delegates.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	/// <summary>What the pointer did this frame.</summary>
	public INPUT_EVENT evt;
	/// <summary>Pointer position in screen pixels.</summary>
	public Vector3 devicePos;
	/// <summary>How far the pointer moved since its last event (screen pixels).</summary>
	public Vector3 inputDelta;
	/// <summary>The control under the pointer.</summary>
	public IUIObject targetObj;
	/// <summary>Pointer (touch) id.</summary>
	public int id;
}

// Stands in for the UI toolkit's pointer record (POINTER_INFO) handed to input delegates.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, RELEASE, TAP, RELEASE_OFF, DRAG }

	/// <summary>What the pointer did this frame.</summary>
	public INPUT_EVENT evt;
	/// <summary>Pointer position in screen pixels.</summary>
	public Vector3 devicePos;
}

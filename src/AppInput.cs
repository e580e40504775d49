using System;
using UnityEngine;

/// <summary>
/// A touch gesture the InputAdapter reports (a tap, a press, a drag, a pinch). Gestures that last
/// report OnUpdate while they change and OnRelease when the fingers lift.
/// </summary>
public class AppInput
{
	public Action<AppInput> OnUpdate;
	public Action<AppInput> OnRelease;

	/// <summary>
	/// Screen position of the touch, in pixels.
	/// </summary>
	public Vector2 Position { get; set; }
}

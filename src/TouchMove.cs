using UnityEngine;

/// <summary>
/// A drag of one finger: Position is where it is, Delta how far it moved since the last update,
/// in screen pixels.
/// </summary>
public class TouchMove : AppInput
{
	public Vector2 Delta { get; set; }
}

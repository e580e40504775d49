using UnityEngine;

/// <summary>
/// A segment between two points on the ground plane.
/// </summary>
public class Segment2
{
	public Vector2 a;
	public Vector2 b;

	public Segment2(Vector2 a, Vector2 b)
	{
		this.a = a;
		this.b = b;
	}

	/// <summary>
	/// The line the segment lies on.
	/// </summary>
	public Line2 GetLine()
	{
		return new Line2(a, b - a);
	}
}

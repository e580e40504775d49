using UnityEngine;

/// <summary>
/// A line on the ground plane through point in the given direction.
/// </summary>
public class Line2
{
	public Vector2 point;
	public Vector2 direction;

	public Line2(Vector2 point, Vector2 direction)
	{
		this.point = point;
		this.direction = direction;
	}

	/// <summary>
	/// Foot of the perpendicular from p to the line.
	/// </summary>
	public Vector2 ProjectPoint(Vector2 p)
	{
		float sqrLength = direction.sqrMagnitude;
		if (0 == sqrLength)
		{
			return point;
		}
		return point + direction * (Vector2.Dot(p - point, direction) / sqrLength);
	}
}

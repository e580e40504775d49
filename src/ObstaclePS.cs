using UnityEngine;

/// <summary>
/// A round obstacle on the ground plane for the path search: an actor or a static collider.
/// </summary>
public class ObstaclePS
{
	public Vector2 position;
	public float radius;

	public ObstaclePS(Vector2 position, float radius)
	{
		this.position = position;
		this.radius = radius;
	}
}

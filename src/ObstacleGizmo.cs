using UnityEngine;

/// <summary>
/// Debug marker of an obstacle in the scene (the visible part of a room's path field).
/// </summary>
public class ObstacleGizmo : MonoBehaviour
{
	public static ObstacleGizmo Create(ObstaclePS obstacle)
	{
		var go = new GameObject("ObstacleGizmo");
		go.transform.position = new Vector3(obstacle.position.x, 0, obstacle.position.y);
		return go.AddComponent<ObstacleGizmo>();
	}
}

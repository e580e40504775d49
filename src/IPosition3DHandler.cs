using UnityEngine;

/// <summary>
/// Marks a handler that gives a position in the world.
/// </summary>
public interface IPosition3DHandler
{
	Vector3 GetPosition();
}

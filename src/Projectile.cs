using System;
using UnityEngine;

/// <summary>
/// A flying object (an arrow, a spell, a loot item) that travels to a target or a position and
/// reports when it gets there.
/// </summary>
public class Projectile : MonoBehaviour
{
	public event Action<Projectile> OnReached;

	/// <summary>
	/// Followed while set (a self-guided projectile); otherwise TargetPosition is the goal.
	/// </summary>
	public Transform Target;
	public Vector3 TargetPosition;
	public Vector3 InitialVelocity;

	/// <summary>
	/// Starts the flight.
	/// </summary>
	public virtual void Run()
	{
		throw new NotImplementedException();
	}
}

using UnityEngine;

/// <summary>
/// A projectile that flies to its target on an arc of the given height.
/// </summary>
public class BallisticProjectile : Projectile
{
	public float trajectoryHeight;
	/// <summary>
	/// Turns the object along the arc while it flies.
	/// </summary>
	public bool followTraectoryOrientation = true;

	public override void Run()
	{
		throw new System.NotImplementedException();
	}
}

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

	private Vector3 _startPosition;
	private float _flightTime;
	private float _time;

	/// <summary>
	/// The flight takes the ground distance to the goal at the speed of InitialVelocity.
	/// </summary>
	public override void Run()
	{
		_startPosition = transform.position;
		Vector3 goal = Target != null ? Target.position : TargetPosition;
		Vector3 distance = goal - _startPosition;
		_flightTime = new Vector2(distance.x, distance.z).magnitude / InitialVelocity.magnitude;
		_time = 0f;
		base.Run();
	}

	/// <summary>
	/// Puts the projectile on the arc at the flight's share of time passed: the straight line from
	/// the start to the goal, raised by a parabola that is trajectoryHeight high in the middle.
	/// </summary>
	protected override void Fly(float deltaTime)
	{
		_time += deltaTime;
		float part = _flightTime > 0f ? Mathf.Clamp01(_time / _flightTime) : 1f;
		Vector3 position = Vector3.Lerp(_startPosition, TargetPosition, part);
		position.y += 4f * trajectoryHeight * part * (1f - part);

		Vector3 move = position - transform.position;
		if (followTraectoryOrientation && move != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(move);
		}
		transform.position = position;

		if (part >= 1f)
		{
			Reach();
		}
	}
}

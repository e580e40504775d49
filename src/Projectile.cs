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
	/// <summary>
	/// Its length is the speed of the flight, in units a second.
	/// </summary>
	public Vector3 InitialVelocity;

	protected bool _running;

	/// <summary>
	/// Starts the flight.
	/// </summary>
	public virtual void Run()
	{
		_running = true;
	}

	void Update()
	{
		if (!_running)
		{
			return;
		}
		// A followed target may move, so the goal is taken from it every frame.
		if (Target != null)
		{
			TargetPosition = Target.position;
		}
		Fly(Time.deltaTime);
	}

	/// <summary>
	/// Moves the projectile straight towards the goal by one frame of its speed, facing where it
	/// flies; reaches the goal when it is within that step.
	/// </summary>
	protected virtual void Fly(float deltaTime)
	{
		Vector3 toTarget = TargetPosition - transform.position;
		float step = InitialVelocity.magnitude * deltaTime;
		if (toTarget.magnitude <= step)
		{
			transform.position = TargetPosition;
			Reach();
			return;
		}
		transform.rotation = Quaternion.LookRotation(toTarget);
		transform.position += toTarget.normalized * step;
	}

	/// <summary>
	/// Ends the flight and reports it. The projectile came from GameObjectCache, so it goes back
	/// there once the listeners have been told.
	/// </summary>
	protected void Reach()
	{
		_running = false;
		LangUtils.InvokeEvent(OnReached, this);
		GameObjectCache.Destroy(gameObject);
	}
}

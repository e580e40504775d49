using System;

/// <summary>
/// A drag on the battlefield that starts on a hero: sends the hero to the point or the actor where
/// the finger lifts, drawing the selection line meanwhile. sourceActor is null when the drag did
/// not start on an actor.
/// </summary>
public class CombatTouchMove
{
	public event Action<CombatTouchMove> OnFinish;

	public Actor sourceActor { get; private set; }

	public CombatTouchMove(CombatInputResolver inputResolver, ActorsResolver actorsResolver, TouchMove touchMove)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Drops the drag without an order; OnFinish is still raised.
	/// </summary>
	public void Abort()
	{
		throw new NotImplementedException();
	}
}

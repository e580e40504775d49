using System;

/// <summary>
/// Waits until an actor's view has started in the scene and then reports the actor through
/// OnActorViewStarted.
/// </summary>
public class ActorViewStarter
{
	public event Action<Actor> OnActorViewStarted;

	private Actor _actor;

	public ActorViewStarter(Actor actor)
	{
		_actor = actor;
	}

	public void Start()
	{
		throw new NotImplementedException();
	}
}

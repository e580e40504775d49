using System;

/// <summary>
/// Waits until an actor's view has started in the scene and then reports the actor through
/// OnActorViewStarted. The model's components start on the frame after it is placed, so the actor
/// is reported one frame later.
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
		var wait = new ActionWait1Frame();
		wait.OnFinish += (a) => LangUtils.InvokeEvent(OnActorViewStarted, _actor);
		wait.Start();
	}
}

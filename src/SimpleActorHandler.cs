/*
 * Wraps an actor reference for the handler interfaces and reports that actor's view position.
 */
using UnityEngine;

public class SimpleActorHandler : IActorHandler, IPositionHandler, IPosition3DHandler
{
    public SimpleActorHandler()
    {
        actor = null;
    }

    public SimpleActorHandler(Actor actor)
	{
		this.actor	= actor;
	}

	public Actor actor
	{
		get;
		set;
	}

	public Actor GetActor() { return actor; }

    public Vector3 GetPosition()
	{
        // A dead actor reports the origin; actor must be non-null.
        return actor.isAlive ? actor.GetView().position : Vector3.zero;
	}
}

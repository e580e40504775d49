/// <summary>
/// Hands an actor to actions that are built before the actor is known.
/// </summary>
public interface IActorHandler
{
	Actor GetActor();
}

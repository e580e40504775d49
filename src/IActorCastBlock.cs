/// <summary>
/// An actor action (a hit, a stun) that may keep the actor from casting abilities while it runs.
/// </summary>
public interface IActorCastBlock
{
	bool blockAbilityCast { get; }
}

/// <summary>
/// An influence that runs beside an actor (a buff, a dot, a knock back) and knows the actor it is
/// bound to.
/// </summary>
public interface IInfluenceSatelite : IInfluence
{
	Actor actor { get; set; }
}

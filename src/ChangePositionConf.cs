/// <summary>
/// When a monster moves to another place after an attack, from the monster's data: every period
/// seconds, with the chance rate, once its hp is at or below hpPart of its max hp.
/// </summary>
public class ChangePositionConf
{
	public float rate;
	public float period;
	public float hpPart = 1f;
	public ActorApproachProfile.Type type = ActorApproachProfile.Type.NORMAL;

	/// <summary>
	/// True when the actor should change its position now; the chance is raffled on each call.
	/// </summary>
	public bool Validate(Actor.State state)
	{
		return state.partHp <= hpPart && RandomUtils.RaffleOff(rate);
	}
}

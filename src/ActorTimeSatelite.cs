/*
 * Serves as an ActorTimeInfluence bound to an actor. Setting the actor also passes it to the inner
 * action when that is a satellite. MakeTheSame keeps this type and the same duration.
 */
using UnityEngine;

public class ActorTimeSatelite : ActorTimeInfluence, IInfluence, IInfluenceSatelite
{
    //Сателит актора
    private Actor _actor;
    public Actor actor { get {
        return _actor;
        } set {
        // The actor cannot change once released.
        if (actionState >= ActionState.Released)
        {
            return;
        }
        _actor = value;
        IInfluenceSatelite sat = _cmd as IInfluenceSatelite;
        if(sat != null) {
            sat.actor = value;
        }
        } }

    public ActorTimeSatelite(float duration): base(null, duration)
    {}

    public ActorTimeSatelite(ActorAction cmd, float duration): base(cmd, duration)
    {}

    public int rate { get; set; }

    public override IInfluence MakeTheSame()
    {
        // CopyTo carries the resolver, parent and inner action; actor and rate are not copied.
        ActorTimeSatelite copy = new ActorTimeSatelite(time);
        CopyTo(copy);
        return copy;
    }
}

/// <summary>
/// Waits out the rest of the fire-rate time between hits while playing the idle animation. It is
/// cut short when an auto-cast ability fires at start, when the actor dies or loses its target, or
/// when reaching the target would take longer than the delay still left. The remaining time comes
/// from the ActorActionDelay base.
/// </summary>
public class ActorActionHitIdle: ActorActionDelay
{
    private Actor _actor;    
    private ActorApproachProfile _approachProfile;

    public ActorActionHitIdle(ActorsResolver resolver, Actor actor, Actor target, float time, ActorApproachProfile approachProfile): base(resolver, time)
	{
        _actor = actor;        
        // Owns a pooled copy of the approach profile, deleted in Release.
        _approachProfile = ObjectCache.New<ActorApproachProfile>(approachProfile);
    }

    private bool IsNotValid()
    {
        // If the target needs more time to reach than timeRest, idling no longer fits in the
        // remaining delay. For example, 0.8 s to reach against 0.5 s left ends the idle.
        return !_actor.isAlive || _actor.GetState().isTargetLost || _resolver.IsTargetReachableForTheTime(_actor, _actor.GetState().target, _approachProfile) > timeRest;
    }

    public override void Start()
    {
        // The auto-cast is tried before validity, so an ability can replace the idle even when the
        // idle would have been valid.
        if (_actor.isAlive && _resolver.abilityResolver.TryAutoCastAbilities(_actor))
        {
            Terminate();
            return;
        }

        if (IsNotValid())
        {
            Terminate();
            return;
        }

        _actor.GetView().PlayAnimation(_resolver.IdleAnimationName(_actor, false));

        base.Start();
    }

    protected override void Handle_Update()
    {
        // Ticks are ignored until Start has actually begun the delay.
        if (actionState != ActionState.Started)
        {
            return;
        }

        if (IsNotValid())
        {
            Terminate();
            return;
        }
        
        base.Handle_Update();
    }

    protected override void Release()
    {
        if (actionState == ActionState.Nothing || actionState == ActionState.Started || actionState == ActionState.Finished)
        {            
            ObjectCache.Delete(_approachProfile);            

            _approachProfile = null;            
            _actor = null;
        }
        base.Release();
    }
}

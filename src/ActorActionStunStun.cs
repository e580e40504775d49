/// <summary>
/// Plays the stun animation and starts the stun effect for a living actor and sets no timer of its
/// own. Release ends the effect, so its length depends on whoever terminates or finishes it, such
/// as the delay that ActorActionStun runs with it.
/// </summary>
public class ActorActionStunStun: ActorAction
{

    private ActorStunProfile _profile;
    private Actor _actor;
    private ActorFX _actorfx;

    public ActorActionStunStun(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver)
	{
        _profile = profile;
        _actor = actor;
	}		
    
    public override void Start()
    {
        // The base start runs first, so a dead actor is terminated from the started state.
        base.Start();
        if (_actor.isAlive)
        {
            _actor.GetView().PlayAnimation(_profile.animProfile.animationName);
            _actorfx = _resolver.abilityResolver.StartStunEffect(_actor, _profile);
        }
        else {
            Terminate();
        }
    }

    protected override void Release()
    {
        if (_actorfx != null)
        {
            _actorfx.Terminate();
        }
        base.Release();
    }
}

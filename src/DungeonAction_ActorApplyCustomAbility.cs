using UnityEngine;

/// <summary>
/// Makes the resolved actor start its custom ability with the given reference id, when it is alive
/// and on autopilot, and finishes at once.
/// </summary>
public class DungeonAction_ActorApplyCustomAbility : GameAction
{
	private DungeonContext _ctx;
	private IActorHandler _actorHandler;
	private string _abilityRefId;

	public DungeonAction_ActorApplyCustomAbility( DungeonContext ctx, IActorHandler actorHandler, string abilityRefId )
	{
		_ctx = ctx;
		_actorHandler = actorHandler;
		_abilityRefId = abilityRefId;
	}

	public override void Start()
	{
		base.Start();

		Actor actor = _actorHandler.GetActor();
		if ( actor.isAlive && actor.GetState().autopilotAvailable )
		{
			ActorAbilityProfile profile = _ctx.processes.Get<ActorsResolver>().abilityResolver.CustomAbilityByRefId( actor, _abilityRefId );
			if ( profile != null )
			{
				actor.GetAutopilot().StartAbility( profile );
			}
		}

		Finish();
	}
}

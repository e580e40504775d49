using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionStunSleep : ActorActionDelay
{
    private ActorStunProfile _profile;
    private Actor _actor;

    private ActorFX _actorfx;
    private GameAction waitInjuring;

    public ActorActionStunSleep(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver, 0)
    {
        _actor = actor;
        _profile = profile;
        time = profile.animProfile.time;
    }



    public override void Start()
    {
        base.Start();

        if (_actor.isAlive)
        {
            _actor.GetView().PlayAnimation(_profile.animProfile.animationName);
            _actorfx = _resolver.abilityResolver.StartStunEffect(_actor, _profile);
            waitInjuring = new DungeonAction_ActorWaitInjuring(_resolver.ctx, _actor, true);
            waitInjuring.OnFinish += Handle_WaitInjuringOnFinish;
            waitInjuring.Start();
            _actor.GetState().invisibleForAggroList = true;
            _resolver.RemoveTarget(_actor);
        }
        else
        {
            Terminate();
        }
    }

    private void Handle_WaitInjuringOnFinish(GameAction cmd)
    {
        waitInjuring.OnFinish -= Handle_WaitInjuringOnFinish;
        waitInjuring = null;
        if (actionState.Equals(ActionState.Started))
        {
            Terminate();
        }
    }

    protected override void Release()
    {

        if (actionState.Equals(ActionState.Started))
        {
            if (_actor.isAlive)
            {
                _actor.GetState().invisibleForAggroList = false;
            }
      
            if (waitInjuring != null)
            {
                if (waitInjuring.actionState.Equals(ActionState.Started))
                {
                    waitInjuring.Terminate();
                }
                waitInjuring.OnFinish -= Handle_WaitInjuringOnFinish;
                waitInjuring = null;
            }
            if (_actorfx != null)
            {
                _actorfx.Terminate();
                _actorfx = null;
            }
        }

        base.Release();
    }
}

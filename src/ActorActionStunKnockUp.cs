using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionStunKnockUp : ActorActionDelay
{
    private ActorStunProfile _profile;
    private Actor _actor;
    private float _baseY;

    private ActorFX _actorfx;

    public ActorActionStunKnockUp(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver, 0)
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
            _baseY = _actor.GetView().position.y;
            _actor.GetView().PlayAnimation(_profile.animProfile.animationName);
            _actorfx = _resolver.abilityResolver.StartStunEffect(_actor, _profile);
        }
        else
        {
            Terminate();
        }
    }

    override protected void Handle_Update()
    {
        float t = _profile.animProfile.time - timeRest;
        
        float dy = _profile.height * Mathf.Sin((t * Mathf.PI) / _profile.animProfile.time);

        Vector3 position = _actor.GetView().position;

        _actor.GetView().position = new Vector3(position.x, _baseY + dy, position.z);


        base.Handle_Update();
    }

    protected override void Release()
    {
        if (_actor.isAlive && actionState.Equals(ActionState.Started))
        {
            Vector3 position = _actor.GetView().position;

            _actor.GetView().position = new Vector3(position.x, _baseY, position.z);

            if (_actorfx != null)
            {
                _actorfx.Terminate();
                _actorfx = null;
            }
        }

        base.Release();
    }
}

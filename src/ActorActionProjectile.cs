using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionProjectile : ActorAction
{
    private Actor _actor;
    private Actor _target;
    private ActorProjectileProfile _profile;

    private Projectile _proj;

    private Action<Vector3, Vector3> _result;

    public ActorActionProjectile(ActorsResolver resolver, Actor target, Actor actor, ActorProjectileProfile profile, Action<Vector3, Vector3> result) : base(resolver)
    {
        _actor = actor;
        _target = target;
        _profile = profile;
        _result = result;
    }

    private void Unsubscribe()
    {
        if (null != _proj)
        {
            _proj.OnReached -= Handle_ProjectileReached;
            _proj = null;
        }
    }

    private void Handle_ProjectileReached(Projectile proj)
    {
        LangUtils.InvokeEvent(_result, _profile.selfGuided == 1 ? _proj.Target.position : _proj.TargetPosition, _proj.transform.position);
        Unsubscribe();

        Finish();
    }

    protected override void Release()
    {
        Unsubscribe();
        base.Release();
    }

    override public void Start()
    {
        base.Start();


        if (_actor.isAlive && _target.isAlive)
        {
            var tr = _actor.GetView().dummies.arrowDummy;

            var go = GameObjectCache.Instantiate(_profile.prefab, tr.position, tr.rotation);
            if (null == go)
            {
                Terminate();
                return;
            }

            float scale = _actor.GetState().reference.scale;
            go.transform.localScale = new Vector3(scale, scale, scale);

            _proj = go.GetComponent<Projectile>();

            if (_profile.selfGuided == 1)
            {
                _proj.Target = _target.GetView().dummies.torsoDummy;
                _proj.TargetPosition = _proj.Target.position;
            }
            else
            {
                _proj.TargetPosition = _target.GetView().position;
                _proj.Target = null;
            }


            _proj.InitialVelocity = new Vector3(0, _profile.velocity, 0);

            _proj.OnReached += Handle_ProjectileReached;

            _proj.Run();

        }
        else
        {
            Terminate();
            return;
        }
    }
}

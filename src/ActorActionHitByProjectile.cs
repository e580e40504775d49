using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionHitByProjectile : ActorActionSequence
{

    private Actor _actor;
    private Actor _target;
    private ActorHitProfile _profile;

    private Vector3 _targetPosition;
    private Vector3 _finishPosition;

    public ActorActionHitByProjectile(ActorsResolver resolver, Actor target, Actor actor, ActorHitProfile profile) : base(resolver)
    {
        _actor = actor;
        _target = target;
        _profile = ObjectCache.New<ActorHitProfile>(profile);
        
    }

    private void AddEffectAction(GameObject effect, Vector3 position)
    {
        if (null != effect)
        {
            cmds.Add(new ActionCall(() => {
                var fx = new ActorFX(effect);
                fx.Start(position);
            }));
        }
    }

    private void AddEffectAction(GameObject effect, Func<Vector3> position)
    {
        if (null != effect)
        {
            cmds.Add(new ActionCall(() => {
                var fx = new ActorFX(effect);
                fx.Start(position());
            }));
        }
    }

    override public void Start()
    {
        if (!_actor.isAlive || !_target.isAlive)
        {
            Terminate();
            return;
        }



        _finishPosition = _targetPosition = _target.GetView().position;

        ActorHitOneHandProfile profile = _profile.currentOneHandProfile;

        AddEffectAction(profile.projectile.effectStartPrefab, _actor.GetView().dummies.arrowDummy.position);

        if (!profile.projectile.isEmpty)
        {
            cmds.Add(new ActorActionProjectile(_resolver, _target, _actor, profile.projectile, (targetPos, finishPos) => { 
                _targetPosition = targetPos;
                _finishPosition = finishPos;
            }));
        }
        
        AddEffectAction(profile.projectile.effectPrefab, () => _targetPosition);

        AddEffectAction(profile.projectile.effectFinishPrefab, () => _finishPosition);

        if (0 < profile.projectile.delay)
        {
            cmds.Add(new ActorActionDelay(_resolver, profile.projectile.delay));
        }

        cmds.Add(new ActionCall(() => {
            LangUtils.InvokeEvent(_resolver.events.OnActorHitByProjectile, 
                                  _target, 
                                  _actor, 
                                  _profile, 
                                  _targetPosition);
        }));

        base.Start();
    }

    override protected void Release()
    {
        if (actionState <= ActionState.Finished)
        {
            _actor = null;
            _target = null;
            ObjectCache.Delete(_profile);
            _profile = null;
        }

        base.Release();
    }

}

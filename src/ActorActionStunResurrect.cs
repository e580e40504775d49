using static Vertex;
using System;
#if NETFX_CORE
#endif
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionStunResurrect : ActorActionSequence
{
    private ActorStunProfile _profile;
    private Actor _actor;
    private Vector2 _freePosition = Vector2.zero;

    public ActorActionStunResurrect(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver)
    {
        _actor = actor;
        _profile = profile;

    }

    static float RESURRECT_DELAY = 0.7f;

    private bool InitFreePosition() {
        bool flag = false;
        Actor.State st = _actor.GetState();
        DungeonPathfindingResolver pfResolver = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

        if (st.originTeam.Equals(Team.HEROES))
        {
            _freePosition = pfResolver.FindAnyPositionForResurrect(_actor, out flag);
        }
        else
        {
            _freePosition = pfResolver.FindAnyPositionForTeleport(_actor, out flag);
        }
        return flag;
    }

    private void ShowActor()
    {
        _actor.GetView().HideUnderGround(false);

        _actor.GetView().SetVisibility(true, _resolver.IsActorSelected(_actor));

        _actor.GetView().PlayAnimation(_profile.animProfile.animationName);

        _actor.GetView().Resurrect(_profile.animProfile.time - RESURRECT_DELAY);
    }


    override public void Start()
    {
        if (!_actor.isAlive || !InitFreePosition())
        {
            Finish();
            return;
        }

        _resolver.abilityResolver.StartAction(
            new ActorFX(DungeonUtils.LoadFXPrefab(_resolver.ctx.app.conf.globalEffects.resurrectOneEffectName), 
                _actor.GetView().GetPositionOnGroundByPosition2D(_freePosition)));

        _actor.GetView().MoveTo(_freePosition);

        _actor.GetView().SetVisibility(false, false);

        SoundManager.PlaySound("ReviveSingle");

        Add(new ActorActionDelay(_resolver, RESURRECT_DELAY));

        Add(new ActionCall(
            () =>
            {
                ShowActor();
            }
            ));

        Add(new ActorActionDelay(_resolver, _profile.animProfile.time - RESURRECT_DELAY));

        base.Start();
    }

    override protected void Release()
    {
        if (actionState.Equals(ActionState.Started) && _actor.isAlive)
        {
            Actor.State st = _actor.GetState();

            st.invisibleForAggroList = false;
            st.immunity.forChangeHp = false;
            st.movingToVisibleArea = false;

            _actor.GetView().HideUnderGround(false);

            _actor.GetView().SetVisibility(true, _resolver.IsActorSelected(_actor));
        }
        base.Release();
    }
}

/*
 * Teleports an actor as a timed sequence. It hides the actor and drops it as a target, plays a
 * teleport effect and waits, then calls the supplied position-changing callback. It then shows the
 * actor again and plays a short second effect. ActorActionTeleportEffect is the delay step that
 * spawns the effect at the actor's current view position. The hide, show and effect steps each
 * check that the actor is alive and terminate the action otherwise.
 */
using System;
using UnityEngine;

/// <summary>
/// The action to show FX before actor teleported
/// </summary>
public class ActorActionTeleportEffect : ActorActionDelay
{
    private Actor _actor;

    public ActorActionTeleportEffect(Actor actor, ActorsResolver resolver, float delay) :
        base(resolver, delay)
    {
        _actor = actor;
    }

    /// <summary>
    /// A dead actor ends the step at once; otherwise the effect is spawned before the base delay
    /// starts, so the delay counts from the effect's start.
    /// </summary>
    public override void Start()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }
        ActorFX actorFX = new ActorFX(DungeonUtils.LoadFXPrefab(_resolver.ctx.app.conf.globalEffects.teleportEffectName));
        actorFX.Start(_actor.GetView().position);
        base.Start();
    }
}

/// <summary>
/// The action to teleport one actor from one place to another
/// </summary>
public class ActorActionTeleport : ActorActionSequence
{
    private Actor _actor;
    private Action _changePosition;

    public ActorActionTeleport(ActorsResolver resolver, Actor actor, Action changePosition) :
        base(resolver)
    {
        _changePosition = changePosition;
        _actor = actor;
    }

    /// <summary>
    /// Hiding also sets invisibleForAggroList and removes a living actor from the resolver's
    /// targets; showing only clears the flag. The view receives the actor's selection state along
    /// with the visibility.
    /// </summary>
    private void SetVisibilityForActor(bool visibility)
    {
        if (visibility)
        {
            _actor.GetState().invisibleForAggroList = false;
        }
        else
        {
            _actor.GetState().invisibleForAggroList = true;
            if (_actor.isAlive)
            {
                _resolver.RemoveTarget(_actor);
            }
        }
        _actor.GetView().SetVisibility(visibility, _resolver.IsActorSelected( _actor ) );
    }

    public override void Start()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }
        // The steps are queued in Start, after the alive check, in teleport order. The first
        // effect waits 1 s before the move; the last waits only 0.01 s.
        cmds.Add(new ActionCall(
            () =>
            {
                if (_actor.isAlive)
                {
                    SetVisibilityForActor(false);
                    _resolver.ctx.app.soundManager.PlaySoundByID("RogueJump");
                }
                else
                {
                    Terminate();
                }
            }
        ));
        cmds.Add(new ActorActionTeleportEffect(_actor, _resolver, 1f));
        cmds.Add(new ActionCall(() => { LangUtils.InvokeEvent(_changePosition); }));
        cmds.Add(new ActionCall(
            () =>
            {
                if (_actor.isAlive)
                {
                    SetVisibilityForActor(true);
                    _resolver.ctx.app.soundManager.PlaySoundByID("RogueJump");
                }
                else
                {
                    Terminate();
                }
            }
        ));
        cmds.Add(new ActorActionTeleportEffect(_actor, _resolver, 0.01f));
        base.Start();
    }

    /// <summary>
    /// If the sequence is released while still running, the actor is made visible again so an
    /// interrupted teleport does not leave it hidden.
    /// </summary>
    protected override void Release()
    {
        if (actionState == ActionState.Started)
        {
            SetVisibilityForActor(true);
        }
        base.Release();
    }
}

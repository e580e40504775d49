/*
 * Drives an actor's ability AOE from an ActorAOEProfile. Targets come from the resolver. Each
 * target inside the form is hit through HitOneTargetByAOE, and each hit also triggers one screen
 * shake. With SELF_POSITION_STICKY the center follows the caster every frame. The AOE ends early
 * when the owner dies and the profile asks for it. StartEffect chooses between looped FX and
 * sound, kept until StopEffect, and one-shot ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class AOECommon : AOECastEffect
{
    Actor _actor;
    ActorAOEProfile _profile;
    /// <summary>
    /// Set only on the looped-effect path and cleared by StopEffect or when the FX ends by itself.
    /// </summary>
    ActorFX _actorFX;
    ActorSFX _actorSFX;
    public AOECommon(Actor actor, ActorAOEProfile profile): base(profile.effectPrefab)
    {
        _actor = actor;
        _profile = profile;
    }

    /// <summary>
    /// Обновляет положение области воздействия
    /// </summary>
    /// <param name="team">Цели</param>
    /// <param name="targets">Выборка целей</param>
    /// <param name="position">Координаты центра области воздействия - вычисляются</param>
    /// <param name="direction">Направление области воздействия - как старт для вычислений</param>
    public override void UpdateStartParams(ActorsResolver resolver, Team team, ActorTargets targets, ref Vector3 position, ref Vector2 direction)
    {
        // The center is recomputed only while the caster is alive; a null result keeps the
        // previous center.
        if (_profile.centerSelectionType == ActorAOECenterSelection.SELF_POSITION_STICKY && _actor.isAlive)
        {
            Vector3? nPosition = AbilityResolver.GetAOECenter(resolver, _actor, targets, _profile);
            if (nPosition != null)
            {
                position = nPosition.Value;
            }
        }
    }

    /// <summary>
    /// Обновляет положение области воздействия
    /// </summary>
    /// <param name="team">Цели</param>
    /// <param name="targets">Выборка целей</param>
    /// <param name="position">Координаты центра области воздействия</param>
    /// <param name="direction">Направление области воздействия - вычисляются</param>
    public override void UpdateDirection(ActorsResolver resolver, Team team, ActorTargets targets, Vector3 position, ref Vector2 direction)
    {
        // Задание направления AOE
        direction = AbilityResolver.GetAOEDirection(resolver, _actor, targets, _profile.directionSelectionType, position);
    }

    public override void Do(Vector3 position, ActorsResolver resolver, Actor target)
    {
        // The hit center is passed as a 2D point built from x and z.
        resolver.HitOneTargetByAOE(target, _actor, new Vector2(position.x, position.z), _profile);
    }

    public override void Do(Vector3 position, ActorsResolver resolver)
    {
        // One shake per hit, however many targets were inside.
        resolver.abilityResolver.Shake(_profile.shakeProfile);
    }

    public override IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets)
    {
        return resolver.Targets(team, targets);
    }

    public override bool isFinished()
    {
        // The profile flag is an int, and only the value 1 turns this on.
        return _profile.stopIfOwnerDead == 1 && !_actor.isAlive;
    }

    public override void Start(AOE parent)
    {
        // Draws the debug outline for the profile's duration.
        AOEDebugLine.Start(_profile.form, parent.position, parent.direction, _profile.duration);
        // The preparation form plays only when the profile asks for it and has a real effectDelay,
        // for exactly that delay.
        if (_profile.preparationEffect == 1 && !float.IsNaN(_profile.effectDelay))
        {
            AOEFormBase form = AOEFormBase.CreateForm(_profile.form, parent.position,
                    parent.direction, _profile.effectDelay);
            form.Play();
        }
    }

    public override void StartEffect(AOE parent)
    {
        if (_actor.isAlive)
        {
            // Satellites are added to the caster only if it is still alive.
            parent.resolver.abilityResolver.TryAddSatelite(_actor, _profile.satelitesForCaster);
        }
        // True when the profile has a finite duration and either no delay or a delay shorter than
        // that duration. Example: duration 3 with delay 1 gives true, delay 5 gives false, and a
        // NaN duration gives false.
        bool startDependsOnSound = !float.IsNaN(_profile.duration) && (float.IsNaN(_profile.delay) || _profile.delay < _profile.duration);
        if (startDependsOnSound)
        {
            if (null != _prefab)
            {
                _actorFX = new ActorFX(_prefab);
                // When the FX ends by itself, the handler drops the reference so StopEffect will
                // not terminate it later.
                _actorFX.OnFinish += Handle_ActorFXOnFinish;
                _actorFX.Start(parent.position, parent.direction, parent.form.distance);
            }
            if (0 < _profile.soundId.Length)
            {
                // The true flag is the only difference from the one-shot sound below; this
                // instance is kept so StopEffect can terminate it.
                _actorSFX = new ActorSFX(_profile.soundId, true);
                _actorSFX.Start();
            }
        }
        else
        {
            if (0 < _profile.soundId.Length)
            {
                ActorSFX cmd = new ActorSFX(_profile.soundId, false);
                cmd.Start();
            }
            // One-shot path: the base class starts an FX that is not tracked.
            base.StartEffect(parent);
        }
    }

    void Handle_ActorFXOnFinish(GameAction cmd)
    {
        if(_actorFX != null) {
            _actorFX.OnFinish -= Handle_ActorFXOnFinish;
            _actorFX = null;
        }
    }

    public override void StopEffect(AOE parent)
    {
        // Unsubscribing first means the finish handler cannot run for this FX after it is
        // terminated here.
        if (_actorFX != null)
        {
            _actorFX.OnFinish -= Handle_ActorFXOnFinish;
            _actorFX.Terminate();
            _actorFX = null;
        }
        if (_actorSFX != null)
        {
            _actorSFX.Terminate();
            _actorSFX = null;
        }
        base.StopEffect(parent);
    }
}

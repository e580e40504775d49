/*
 * AOE runs an area effect as a timed action. Start takes a center and direction from
 * AOEStartParams, lets the delegate recompute the direction, and calls the delegate's Start and
 * (unless delayed) StartEffect. With a NaN duration it hits once and finishes at once; otherwise
 * it hooks the resolver's update event. Each update counts down delay, effectDelay, duration and
 * period, where NaN means "not used or already fired". The delegate picks targets and applies
 * hits, while form decides which targets lie inside the shape, so doDelegate and form must be set
 * before Start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Start argument for AOE and ActorActionFireProjectile: a 3D center plus a 2D direction.
/// </summary>
public struct AOEStartParams
{
    public Vector3 position;
    public Vector2 direction;

    public AOEStartParams(Vector3 position, Vector2 direction)
    {
        this.position = position;
        this.direction = direction;
    }
}

public interface AOEDelegate
{
    /// <summary>
    /// Обновляет положение области воздействия
    /// </summary>
    /// <param name="team">Цели</param>
    /// <param name="targets">Выборка целей</param>
    /// <param name="position">Координаты центра области воздействия - вычисляются</param>
    /// <param name="direction">Направление области воздействия - как старт для вычислений</param>
    void UpdateStartParams(ActorsResolver resolver, Team team, ActorTargets targets, ref Vector3 position, ref Vector2 direction);

    /// <summary>
    /// Обновляет положение области воздействия
    /// </summary>
    /// <param name="team">Цели</param>
    /// <param name="targets">Выборка целей</param>
    /// <param name="position">Координаты центра области воздействия</param>
    /// <param name="direction">Направление области воздействия - вычисляются</param>
    void UpdateDirection(ActorsResolver resolver, Team team, ActorTargets targets, Vector3 position, ref Vector2 direction);

    /// <summary>
    /// Called once for every target that lies inside the form during a hit.
    /// </summary>
    void Do(Vector3 position, ActorsResolver resolver, Actor actor);

    /// <summary>
    /// Called once per hit, before the per-target calls, whether or not any target is inside.
    /// </summary>
    void Do(Vector3 position, ActorsResolver resolver);

    IList<Actor> Targets(ActorsResolver resolver, Team team, ActorTargets targets);

    /// <summary>
    /// Called from AOE.Start after the direction is computed and before StartEffect.
    /// </summary>
    void Start(AOE parent);

    /// <summary>
    /// Called from AOE.Start when effectDelay is NaN, otherwise from the update once effectDelay
    /// has run out.
    /// </summary>
    void StartEffect(AOE parent);

    /// <summary>
    /// Called from AOE.Release only while the AOE is still Started.
    /// </summary>
    void StopEffect(AOE parent);

    /// <summary>
    /// Polled every update while running; true makes the AOE finish even if duration remains.
    /// </summary>
    bool isFinished();
}

public class AOE : ActionWait<AOEStartParams>
{
    public Team team { get; private set; }

    public ActorTargets targets { get; private set; }

    public AOEDelegate doDelegate { get; set; }

    public ActorFormProfile form;

    public Vector3 position { get; private set; }

    public Vector2 direction { get; private set; }

    public float duration { get; set; }

    public float delay { get; set; }

    public float effectDelay { get; set; }

    public float period { get; set; }

    /// <summary>
    /// Countdowns for the public timing settings; Start copies each setting into its countdown.
    /// </summary>
    private float _periodRest;
    private float _durationRest;
    private float _delayRest;
    private float _effectDelayRest;

    public AOE(ActorsResolver resolver, Team team, ActorTargets targets): base(resolver)
    {
        this.team = team;
        this.targets = targets;
    }

    public void Do()
    {
        Do(position, direction);
    }

    public void Do(Vector3 position_, Vector2 direction_)
    {
        // The delegate's list is copied into a new List, so the loop walks a fixed snapshot even
        // if a hit changes the original list.
        List<Actor> targets = new List<Actor>(doDelegate.Targets(_resolver, team, this.targets));
        
        // hitCenter is the 2D point passed to form.isPositionInside together with each target's
        // obstacle circle.
        Vector2 hitCenter = UnityUtils.CutYAxis(position_);
        
        doDelegate.Do(position_, _resolver);
        foreach(Actor target in targets) {
            if (form.isPositionInside(hitCenter, direction_, target.GetState().obstacle.position, target.GetState().obstacle.radius)) {
                doDelegate.Do(position_, _resolver, target);
            }
        }
        // Restarts the period countdown after every hit, including the delayed first hit and calls
        // from outside such as PermanentAOE, so the next periodic hit comes one full period later.
        _periodRest = period;
    }

    /// <summary>
    /// Per-frame work, in a fixed order: the delayed first hit, the delayed effect, the duration
    /// countdown, the finish check, the periodic hit, then re-centering.
    /// </summary>
    void Handle_Update()
    {
        if (actionState != ActionState.Started)
        {
            return;
        }
        if (!float.IsNaN(delay))
        {
            _delayRest -= Time.deltaTime;
            if (_delayRest <= 0f)
            {
                Do();
                // Setting delay to NaN makes the delayed hit fire once and also unlocks the
                // periodic hits below.
                delay = float.NaN;
            }
        }
        if (!float.IsNaN(effectDelay))
        {
            _effectDelayRest -= Time.deltaTime;
            if (_effectDelayRest <= 0)
            {
                doDelegate.StartEffect(this);
                effectDelay = float.NaN;
            }
        }
        if (!float.IsNaN(duration))
        {
            _durationRest -= Time.deltaTime;
            if (_durationRest <= 0f)
            {
                duration = float.NaN;
            }
        }
        // The finish check runs before the periodic hit, so no periodic hit happens on the frame
        // the duration runs out or the delegate reports finished.
        if (float.IsNaN(duration) || doDelegate.isFinished())
        {
            Finish();
            return;
        }
        // Periodic hits start only once there is no pending delay. Example: delay 1 and period 0.5
        // give hits at about 1 s, 1.5 s, 2 s and so on.
        if (!float.IsNaN(period) && float.IsNaN(delay))
        {
            _periodRest -= Time.deltaTime;
            if (_periodRest <= 0f)
            {
                Do();
            }
        }
        // Properties cannot be passed by ref, so the center and direction go through locals; the
        // delegate may move the area every frame.
        Vector3 chPosition = position;
        Vector2 chDirection = direction;
        doDelegate.UpdateStartParams(_resolver, team, targets, ref chPosition, ref chDirection);
        position = chPosition;
        direction = chDirection;
    }

    public override void Start(AOEStartParams aoeParams)
    {
        position = aoeParams.position;
        direction = aoeParams.direction;
        // Each run starts from the current settings; a NaN setting stays NaN in its countdown too.
        _durationRest = duration;
        _delayRest = delay;
        _effectDelayRest = effectDelay;

        Vector2 chDirection = direction;
        doDelegate.UpdateDirection(_resolver, team, targets, position, ref chDirection);
        direction = chDirection;

        doDelegate.Start(this);
        if (float.IsNaN(effectDelay))
        {
            doDelegate.StartEffect(this);
        }
        if (float.IsNaN(duration))
        {
            // With NaN duration, the single hit happens before base.Start, then the action
            // finishes in the same call; delay and period are ignored on this path.
            Do();
            base.Start(aoeParams);
            Finish();
        }
        else
        {
            base.Start(aoeParams);
            // This subscription is removed in Release.
            _resolver.events.OnUpdate += Handle_Update;
        }
    }

    protected override void Release()
    {
        // Only a still-Started AOE has a running effect and an update subscription; the
        // NaN-duration path has already finished by then.
        if (actionState == ActionState.Started)
        {
            doDelegate.StopEffect(this);
            _resolver.events.OnUpdate -= Handle_Update;
        }
        base.Release();        
    }
}

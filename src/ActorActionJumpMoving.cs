/*
 * Moves an actor's view each frame toward a 3D target on a shallow arc. Start fixes the horizontal
 * distance, the flight time and the height difference. Each update recomputes velocity from the
 * remaining distance, steps the position, and finishes within two frame steps of the target.
 * Release snaps the view onto the target.
 */
using static Vertex;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using LitJson;

public class ActorActionJumpMoving : ActorAction
{
    private Actor _actor;
    private Vector3 _targetPosition;

    float _speed = 0;
    float _trajectoryHeight = 0;

    float _distance;
    float _elevation;
    float _curElevation;
    float _flightTime;

    // Current vectors
    private Vector3 _currentVelocityDirection;
    private Vector3 _currentVelocity;

    bool _hasReached = false;

    public ActorActionJumpMoving(ActorsResolver resolver, Actor actor,   Vector2 position,  float speed, float trajectoryHeight) : base(resolver)
    {
        _actor = actor;
        _speed = speed;
        _trajectoryHeight = trajectoryHeight;

        // The view turns the 2D point into a 3D point, supplying its height.
        _targetPosition = _actor.GetView().GetPositionByPosition2D(position);
    }

    override public void Start()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        base.Start();

        _distance = (new Vector2(_targetPosition.x - _actor.GetView().position.x, _targetPosition.z - _actor.GetView().position.z)).magnitude;

        _flightTime = _distance / _speed;

        _elevation = _targetPosition.y - _actor.GetView().position.y;

        _resolver.events.OnUpdate += Handle_Update;

        // A target closer than 0.001 units finishes at once instead of flying.
        if (_distance < 0.001f)
        {
            Finish();
        }
    }

    void Handle_Update()
    {
        if (!_actor.isAlive)
        {
            Terminate();
            return;
        }

        UpdateVelocity();
        UpdatePosition();
        if (_hasReached)
        {
            Finish();
        }
    }

    protected override void Release()
    {
        if (actionState == ActionState.Started)
        {
            _resolver.events.OnUpdate -= Handle_Update;

            _actor.GetView().position = _targetPosition;
        }
    }

    private void UpdateVelocity()
    {
        Vector3 differenceVector = _targetPosition - _actor.GetView().position;
        Vector2 movementDirection = new Vector2(differenceVector.x, differenceVector.z).normalized;
        float distance = (new Vector2(differenceVector.x, differenceVector.z)).magnitude;
        float movementDistanceOfThisFrame = _speed * Time.deltaTime;

        _curElevation = _elevation;

        // percent is the share of horizontal distance covered, so heightCorrection runs from 0.5
        // to -0.5 and the arc rises, then sinks. Example: speed 4 and a 0.02 s frame give a 0.08
        // step; a quarter of the way, 0.25 × 0.2 × 0.08 lifts it 0.004.
        float percent = (_distance - distance) / _distance;
        float heightCorrection = 0.5f - percent;
        _currentVelocityDirection = new Vector3(movementDirection.x, _trajectoryHeight * heightCorrection, movementDirection.y);
        _currentVelocity = _currentVelocityDirection * movementDistanceOfThisFrame;

        // Twice the step keeps the last frame from overshooting; Release then sets the exact
        // target.
        _hasReached = distance < 2f * movementDistanceOfThisFrame;

    }

    private void UpdatePosition()
    {
        Vector3 newPosition = _actor.GetView().position + _currentVelocity;
        // Spreads the height difference linearly over the flight time, on top of the arc.
        newPosition.y += _curElevation * Time.deltaTime / _flightTime;
        _actor.GetView().position = newPosition;
    }
}

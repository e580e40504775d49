/*
 * Drives the dungeon camera along a room's animated dummy for one leg of a room move. Start looks
 * up the room's RoomViewController and has it play part of its animation. Handle_CameraUpdate
 * receives the named dummy's transform and applies it to the camera. The action finishes when
 * playback reports completion, and Terminate stops playback if it is cut short.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.RuntimeDataProtection;

public class DungeonAction_AnimateRoomCamera : GameAction
{
    /// <summary>
    /// Chooses which part of the room animation plays: entering directions play the first half,
    /// leaving directions the second, and IntroTutorial plays all of it.
    /// </summary>
    public enum Direction
    {
        FromTransitionCorridor,
        ToTransitionCorridor,
        FromIntroCorridor,
        ToJoiningRoom,
        FromJoiningRoom,
        IntroTutorial
    }

    private DungeonContext _ctx;
    private DungeonRoom _room;
    private DungeonCameraController _camera;
    /// <summary>
    /// Name of the animated dummy whose transform drives the camera.
    /// </summary>
    private string _dummy;
    private Direction _direction;
    private RoomViewController _view;

    public DungeonAction_AnimateRoomCamera(string dummy, DungeonContext ctx, DungeonRoom room, Direction direction, float speedFactor)
    {
        _ctx = ctx;
        _room = room;
        _direction = direction;
        _dummy = dummy;
    }

    public override void Start()
    {
        base.Start();

        _camera = _ctx.processes.Get<DungeonCameraController>();
        _view = _ctx.processes.Get<DungeonFlowResolver>().GetRoomController(_room);

        // Maps the dummy name to the callback that receives that dummy's Transform during
        // playback.
        Dictionary<string, System.Action<Transform>> dummies = new Dictionary<string, System.Action<Transform>>();
        dummies.Add(_dummy, Handle_CameraUpdate);

        if (_direction == Direction.FromTransitionCorridor || _direction == Direction.FromIntroCorridor
            || _direction == Direction.FromJoiningRoom) // 0 - 0.5
        {
            // Finish is passed as the completion callback, so the action ends when this segment
            // ends.
            _view.Play(0f, 0.5f, dummies, Finish);
        }
        else if (_direction == Direction.ToTransitionCorridor || _direction == Direction.ToJoiningRoom) // 0.5 - 1
        {
            _view.Play(0.5f, 1f, dummies, Finish);
        }
        else if (_direction == Direction.IntroTutorial) // 0 - 1
        {
            // Plays the full 0–1 range with the extra "intro" argument.
            _view.Play(0, 1, dummies, Finish, "intro");
        }
    }

    private void Handle_CameraUpdate(Transform cam)
    {
        // The camera takes the dummy's position and its rotation turned by -90 degrees about Y.
        _camera.SetCameraLocation(cam.position, cam.rotation * Quaternion.Euler(new Vector3(0f, -90f, 0f)));
    }

    public override void Terminate()
    {
        // _view is set only in Start, so termination before Start skips StopPlaying.
        if (_view != null)
        {
            _view.StopPlaying();
        }

        base.Terminate();
    }
}

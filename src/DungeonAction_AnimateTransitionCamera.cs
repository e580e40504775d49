/*
 * Moves the dungeon camera along a corridor transition animation. Start gets the corridor's
 * TransitionViewController and plays its full 0–1 range. The "Camera" dummy's transform is copied
 * to the camera on each update. The action finishes with playback, and Terminate stops it early.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.RuntimeDataProtection;

public class DungeonAction_AnimateTransitionCamera : GameAction
{
    private DungeonContext _ctx;
    private DungeonCorridor _corridor;
    private DungeonCameraController _camera;
    private TransitionViewController _view;

    public DungeonAction_AnimateTransitionCamera(DungeonContext ctx, DungeonCorridor corridor, float speedFactor)
    {
        _ctx = ctx;
        _corridor = corridor;
    }

    public override void Start()
    {
        base.Start();

        _camera = _ctx.processes.Get<DungeonCameraController>();
        _view = _ctx.processes.Get<DungeonFlowResolver>().GetTransitionController(_corridor);

        Dictionary<string, System.Action<Transform>> dummies = new Dictionary<string, System.Action<Transform>>();
        // The chain's dummy must be named "Camera" for the camera to be driven.
        dummies.Add("Camera", Handle_CameraUpdate);

        // Finish is the completion callback, so the action lasts as long as the animation.
        _view.Play(0, 1, dummies, Finish);
    }


    /// <summary>
    /// Stops playback only if Start already looked up the view.
    /// </summary>
    public override void Terminate()
    {
        if (_view != null)
        {
            _view.StopPlaying();
        }

        base.Terminate();
    }

    private void Handle_CameraUpdate(Transform cam)
    {
        // Same -90 degree Y offset as the room camera, so rooms and corridors line up.
        _camera.SetCameraLocation(cam.position, cam.rotation * Quaternion.Euler(new Vector3(0f, -90f, 0f)));
    }
}

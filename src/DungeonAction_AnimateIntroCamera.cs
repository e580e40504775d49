/*
 * Plays a room's intro animation and feeds its camera to the dungeon camera controller. Start
 * looks up the controller for the room and plays it from 0 to 1. Each "Camera" trigger transform
 * is routed to the camera. The action finishes when playback does, and Terminate stops playback if
 * Start has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_AnimateIntroCamera : GameAction
{
	private DungeonContext _ctx;

	private DungeonRoom _room;

	private DungeonCameraController _camera;

	private IntroViewController _view;

	public DungeonAction_AnimateIntroCamera(DungeonContext ctx, DungeonRoom room, float speedFactor)
	{
		_ctx = ctx;
		_room = room;
	}

	public override void Start()
	{
		base.Start();
		_camera = _ctx.processes.Get<DungeonCameraController>();
		_view = _ctx.processes.Get<DungeonFlowResolver>().GetIntroViewController(_room);
		Dictionary<string, Action<Transform>> triggers = new Dictionary<string, Action<Transform>>();
		triggers.Add("Camera", Handle_CameraUpdate);
		_view.Play(0f, 1f, triggers, Finish);
	}

	private void Handle_CameraUpdate(Transform cam)
	{
		// The trigger's rotation gets a further -90 degrees about Y before being applied; its
		// position is passed unchanged.
		_camera.SetCameraLocation(cam.position, cam.rotation * Quaternion.Euler(new Vector3(0f, -90f, 0f)));
	}

	public override void Terminate()
	{
		if (_view != null)
		{
			_view.StopPlaying();
		}
		base.Terminate();
	}
}

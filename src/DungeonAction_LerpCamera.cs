/*
 * Moves the dungeon camera from one position and rotation to another over a set time, driven by
 * the application's per-frame update event.
 */
using UnityEngine;

public class DungeonAction_LerpCamera : GameAction {

	//accepted parameters
	private DungeonContext _ctx;
	private Vector3 _fromPosition;
	private Quaternion _fromRotation;

	private Vector3 _toPosition;
	private Quaternion _toRotation;

	private float _lerpTime;

	//internal states
	private float _curTime;

	private DungeonCameraController _camera;

	//initialization
	public DungeonAction_LerpCamera
	(
		DungeonContext ctx,
		Vector3 fromPosition,
		Quaternion fromRotation,

		Vector3 toPosition,
		Quaternion toRotation,

		float lerpTime
	)
	{
		_ctx = ctx;
		_fromPosition = fromPosition;
		_fromRotation = fromRotation;

		_toPosition = toPosition;
		_toRotation = toRotation;

		_lerpTime = lerpTime;
	}

	override public void Start()
	{
		base.Start();

		_curTime = _lerpTime;

		_camera = _ctx.processes.Get<DungeonCameraController>();

		UnityApplication.Instance().OnUpdate += this.Update;
	}

	override protected void Release()
	{
		// Unsubscribes only when Start has run, because the handler is attached there.
		if (actionState == ActionState.Started)
			UnityApplication.Instance().OnUpdate -= this.Update;

		base.Release();
	}

	public void Update()
	{
		_curTime -= Time.deltaTime;

		if (_curTime < 0f)
			Finish();

		// With a lerp time of 2 and 0.5 seconds left the blend is 0.75; once time runs out it
		// passes 1, which Unity's Lerp clamps, so the last frame lands on the target pose.
		float lerpValue = 1.0f - _curTime / _lerpTime;

		_camera.SetCameraLocation(Vector3.Lerp(_fromPosition, _toPosition, lerpValue), Quaternion.Lerp(_fromRotation, _toRotation, lerpValue));
	}
}

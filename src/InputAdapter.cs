using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the device's touches into AppInput gestures (taps, presses, drags, pinches) and reports
/// each new one through OnAppInput. A finger put down is a TouchDown; once it moves it is also a
/// TouchMove, reported where it went down and then updated each frame; a short touch that lifts
/// where it started is a TouchTap, reported in the frame it ends. Two fingers make one TouchZoom.
/// </summary>
public class InputAdapter : MonoBehaviour
{
	/// <summary>
	/// How far, in pixels, a finger must go from where it went down before it counts as moving.
	/// </summary>
	const float MOVE_THRESHOLD = 10f;

	/// <summary>
	/// The longest touch, in real seconds, that still counts as a tap.
	/// </summary>
	const float TAP_MAX_TIME = 0.5f;

	class Finger
	{
		public Vector2 start;
		public Vector2 last;
		public float startTime;
		public bool moved;
		public bool zoomed;
		public TouchDown down;
		public TouchMove move;
	}

	public event Action<AppInput> OnAppInput;

	Dictionary<int, Finger> _fingers = new Dictionary<int, Finger>();
	TouchZoom _zoom;
	float _zoomDistance;

	public int GetCurrentTouchesCount()
	{
		return Input.touchCount;
	}

	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			Finger finger;
			if (!_fingers.TryGetValue(touch.fingerId, out finger))
			{
				finger = new Finger { start = touch.position, last = touch.position, startTime = Time.realtimeSinceStartup };
				_fingers[touch.fingerId] = finger;
				finger.down = new TouchDown { Position = touch.position };
				Raise(finger.down);
			}
			UpdateMove(finger, touch.position);
		}

		UpdateZoom();

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Ended)
				EndFinger(touch.fingerId, touch.position);
		}
	}

	void UpdateMove(Finger finger, Vector2 position)
	{
		if (!finger.moved && (position - finger.start).magnitude > MOVE_THRESHOLD)
		{
			finger.moved = true;
			// A drag is one finger's: a finger that is part of a pinch never starts one.
			if (!finger.zoomed && Input.touchCount == 1)
			{
				finger.move = new TouchMove { Position = finger.start };
				Raise(finger.move);
			}
		}

		if (finger.move != null)
		{
			finger.move.Delta = position - finger.last;
			finger.move.Position = position;
			LangUtils.InvokeEvent(finger.move.OnUpdate, finger.move);
		}
		finger.last = position;
	}

	void UpdateZoom()
	{
		if (Input.touchCount < 2)
			return;

		Vector2 a = Input.GetTouch(0).position;
		Vector2 b = Input.GetTouch(1).position;
		float distance = (a - b).magnitude;
		if (_zoom == null)
		{
			foreach (Finger f in _fingers.Values)
				f.zoomed = true;
			_zoomDistance = distance;
			_zoom = new TouchZoom { Position = (a + b) / 2f };
			Raise(_zoom);
			return;
		}

		_zoom.Delta = distance - _zoomDistance;
		_zoom.Position = (a + b) / 2f;
		_zoomDistance = distance;
		LangUtils.InvokeEvent(_zoom.OnUpdate, _zoom);
	}

	void EndFinger(int fingerId, Vector2 position)
	{
		Finger finger = _fingers[fingerId];
		_fingers.Remove(fingerId);

		if (finger.move != null)
			LangUtils.InvokeEvent(finger.move.OnRelease, finger.move);
		LangUtils.InvokeEvent(finger.down.OnRelease, finger.down);

		if (finger.zoomed && _zoom != null)
		{
			TouchZoom zoom = _zoom;
			_zoom = null;
			LangUtils.InvokeEvent(zoom.OnRelease, zoom);
		}

		// Reported while the lifted finger is still counted in Input.touchCount.
		if (!finger.moved && !finger.zoomed && Time.realtimeSinceStartup - finger.startTime <= TAP_MAX_TIME)
			Raise(new TouchTap { Position = position });
	}

	void Raise(AppInput gesture)
	{
		LangUtils.InvokeEvent(OnAppInput, gesture);
	}
}

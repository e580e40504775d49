using UnityEngine;

/// <summary>
/// Shakes the camera it sits on. The effects ask for a shake through ShakeIfExist, which does
/// nothing while no camera has a shaker.
/// </summary>
public class CamShaker : MonoBehaviour
{
	private static CamShaker _instance;

	private float _magnitude;
	private float _timeLeft;
	/// <summary>
	/// The offset put on the camera this frame; taken off again before the next one, so whatever
	/// else moves the camera keeps its own place.
	/// </summary>
	private Vector3 _offset;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (this == _instance)
		{
			_instance = null;
		}
	}

	public static void ShakeIfExist(float magnitude, float duration)
	{
		if (null != _instance)
		{
			_instance.Shake(magnitude, duration);
		}
	}

	/// <summary>
	/// Moves the camera by up to magnitude in its own plane, to a new random place each frame, for
	/// duration seconds; a new shake replaces the one still running.
	/// </summary>
	private void Shake(float magnitude, float duration)
	{
		_magnitude = magnitude;
		_timeLeft = duration;
	}

	void LateUpdate()
	{
		if (_timeLeft <= 0f && _offset == Vector3.zero)
		{
			return;
		}
		transform.localPosition -= _offset;
		_timeLeft -= Time.deltaTime;
		_offset = _timeLeft > 0f ? transform.localRotation * (Vector3)(Random.insideUnitCircle * _magnitude) : Vector3.zero;
		transform.localPosition += _offset;
	}
}

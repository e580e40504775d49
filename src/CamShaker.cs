using UnityEngine;

/// <summary>
/// Shakes the camera it sits on. The effects ask for a shake through ShakeIfExist, which does
/// nothing while no camera has a shaker.
/// </summary>
public class CamShaker : MonoBehaviour
{
	private static CamShaker _instance;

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

	private void Shake(float magnitude, float duration)
	{
		throw new System.NotImplementedException();
	}
}

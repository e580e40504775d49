using System;
using UnityEngine;

/// <summary>
/// An effect in the scene. A looped effect plays until it is terminated; any other one reports
/// OnFinish when it has played.
/// </summary>
public class BaseFX : MonoBehaviour
{
	public event Action OnFinish;

	public bool looped;
	/// <summary>
	/// Seconds an effect that isn't looped plays, from the moment it is shown.
	/// </summary>
	public float duration;

	private float _time;

	public void SetScale(float scale)
	{
		transform.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>
	/// An instance taken again from GameObjectCache plays from its start.
	/// </summary>
	void OnEnable()
	{
		_time = 0f;
	}

	void Update()
	{
		if (looped)
		{
			return;
		}
		_time += Time.deltaTime;
		if (_time >= duration)
		{
			LangUtils.InvokeEvent(OnFinish);
			Release();
		}
	}

	/// <summary>
	/// Stops the effect before it has played.
	/// </summary>
	public void Terminate()
	{
		Release();
	}

	/// <summary>
	/// The effects are made through GameObjectCache, so a stopped one goes back there.
	/// </summary>
	private void Release()
	{
		GameObjectCache.Destroy(gameObject);
	}
}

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

	public void SetScale(float scale)
	{
		transform.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>
	/// Stops the effect before it has played.
	/// </summary>
	public void Terminate()
	{
		throw new NotImplementedException();
	}
}

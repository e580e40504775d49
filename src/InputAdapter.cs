using System;
using UnityEngine;

/// <summary>
/// Turns the device's touches into AppInput gestures (taps, presses, drags, pinches) and reports
/// each new one through OnAppInput. Reading the touches into gestures is not written yet, so no
/// gesture is reported.
/// </summary>
public class InputAdapter : MonoBehaviour
{
	public event Action<AppInput> OnAppInput;

	public int GetCurrentTouchesCount()
	{
		return Input.touchCount;
	}
}

using System;
using UnityEngine;

/// <summary>
/// The effects a model starts from its animations.
/// </summary>
public class FXsAnimationEventHandler : MonoBehaviour
{
	[Serializable]
	public class FXEvent
	{
		public string effectId;
	}

	public FXEvent[] fxEvents = new FXEvent[0];
}

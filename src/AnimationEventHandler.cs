using System;
using UnityEngine;

/// <summary>
/// Receives the events placed in a model's animations (apply the hit, start an effect, play a
/// sound, shake the camera) and hands each on to DefaultOnAnimationEvent.
/// </summary>
public abstract class AnimationEventHandler : MonoBehaviour
{
	public enum AnimEventType
	{
		APPLY,
		EFFECT,
		SFX,
		SHAKE
	}

	/// <summary>
	/// One event of an animation. A value, so that equal events match as dictionary keys.
	/// </summary>
	[Serializable]
	public struct EventParameters
	{
		public AnimEventType type;
		public string animationName;

		public bool IsNecessaryApplyEvent(string animationName)
		{
			return AnimEventType.APPLY == type && this.animationName == animationName;
		}

		public bool IsNecessaryEffectEvent(string animationName)
		{
			return AnimEventType.EFFECT == type && this.animationName == animationName;
		}
	}

	/// <summary>
	/// Places the events into the model's animations.
	/// </summary>
	public void AddEvents(EventParameters[] events)
	{
		throw new NotImplementedException();
	}

	public void CopyEventsFrom(AnimationEventHandler other, bool replace)
	{
		throw new NotImplementedException();
	}

	protected abstract void DefaultOnAnimationEvent(EventParameters eventParameters);
}

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Receives the events placed in a model's animations (apply the hit, start an effect, play a
/// sound, shake the camera) and hands each on to DefaultOnAnimationEvent. An event in a clip calls
/// OnAnimationEvent with the event written as "TYPE:animationName:time" (EventParameters.ToString);
/// a clip of a model's prefab may give "TYPE:animationName" alone.
/// </summary>
public abstract class AnimationEventHandler : MonoBehaviour
{
	public const string EVENT_FUNCTION_NAME = "OnAnimationEvent";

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
		/// <summary>
		/// The moment of the event in its clip, in seconds.
		/// </summary>
		public float time;

		public bool IsNecessaryApplyEvent(string animationName)
		{
			return AnimEventType.APPLY == type && this.animationName == animationName;
		}

		public bool IsNecessaryEffectEvent(string animationName)
		{
			return AnimEventType.EFFECT == type && this.animationName == animationName;
		}

		public override string ToString()
		{
			return type + ":" + animationName + ":" + time.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The event written as ToString gives it; without a time it is at 0.
		/// </summary>
		public static EventParameters Parse(string text)
		{
			string[] parts = text.Split(':');
			EventParameters result = new EventParameters();
			result.type = (AnimEventType)Enum.Parse(typeof(AnimEventType), parts[0]);
			result.animationName = parts[1];
			result.time = parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 0f;
			return result;
		}
	}

	private List<EventParameters> _events = new List<EventParameters>();

	/// <summary>
	/// Places the events into the model's animations.
	/// </summary>
	public void AddEvents(EventParameters[] events)
	{
		Animation animation = GetComponent<Animation>();
		foreach (EventParameters e in events)
		{
			AnimationClip clip = animation[e.animationName].clip;
			string parameter = e.ToString();
			// The models made from one prefab share its clips, so an event goes into a clip once.
			if (!Array.Exists(clip.events, c => EVENT_FUNCTION_NAME == c.functionName && parameter == c.stringParameter))
			{
				AnimationEvent animationEvent = new AnimationEvent();
				animationEvent.time = e.time;
				animationEvent.functionName = EVENT_FUNCTION_NAME;
				animationEvent.stringParameter = parameter;
				clip.AddEvent(animationEvent);
			}
			_events.Add(e);
		}
	}

	/// <summary>
	/// Places the other handler's events into this model's animations, in place of this
	/// handler's own ones when replace is set.
	/// </summary>
	public void CopyEventsFrom(AnimationEventHandler other, bool replace)
	{
		if (replace)
		{
			Animation animation = GetComponent<Animation>();
			foreach (EventParameters e in _events)
			{
				AnimationClip clip = animation[e.animationName].clip;
				string parameter = e.ToString();
				clip.events = Array.FindAll(clip.events, c => !(EVENT_FUNCTION_NAME == c.functionName && parameter == c.stringParameter));
			}
			_events.Clear();
		}
		AddEvents(other._events.ToArray());
	}

	/// <summary>
	/// Called by the animation at each event placed in its clips.
	/// </summary>
	public void OnAnimationEvent(string parameters)
	{
		DefaultOnAnimationEvent(EventParameters.Parse(parameters));
	}

	protected abstract void DefaultOnAnimationEvent(EventParameters eventParameters);
}

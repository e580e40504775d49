// Stands in for the UI toolkit's animated sprite base: a list of named frame animations (from the atlas
// data) and the animation/frame currently shown, which PlayAnim, SetState and SetFrame change.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One named animation of a sprite: its frame count in the atlas data.</summary>
[System.Serializable]
public class SpriteAnimation
{
	public string name;
	public int frameCount = 1;
	public SpriteAnimation() { }
	public SpriteAnimation(string name, int frameCount) { this.name = name; this.frameCount = frameCount; }
}

public abstract class PackableSprite : SpriteRoot
{
	/// <summary>The animations the sprite's atlas data defines (empty when the art is missing).</summary>
	public List<SpriteAnimation> animations = new List<SpriteAnimation>();

	[SerializeField] string _curAnimName;
	[SerializeField] int _curAnimIndex = -1;
	[SerializeField] int _curFrame;
	[SerializeField] bool _animating;

	/// <summary>Name of the animation last played or set (also kept when the atlas data lacks it).</summary>
	public string CurrentAnimation { get { return _curAnimName; } }
	public int CurrentAnimationIndex { get { return _curAnimIndex; } }
	public int CurrentFrame { get { return _curFrame; } }
	public bool IsAnimating() { return _animating; }

	/// <summary>The animation of that name, or null when the sprite has none.</summary>
	public SpriteAnimation GetAnim(string name)
	{
		return animations.Find(a => a.name == name);
	}

	public void PlayAnim(string name)
	{
		_curAnimName = name;
		_curAnimIndex = animations.FindIndex(a => a.name == name);
		_curFrame = 0;
		_animating = true;
	}

	public void PlayAnim(int index)
	{
		_curAnimIndex = index;
		_curAnimName = index >= 0 && index < animations.Count ? animations[index].name : null;
		_curFrame = 0;
		_animating = true;
	}

	public void Play(int index) { PlayAnim(index); }

	/// <summary>Shows the first frame of the animation at index without playing it.</summary>
	public void SetState(int index)
	{
		PlayAnim(index);
		_animating = false;
	}

	public void SetFrame(int frame) { _curFrame = frame; }

	public void StopAnim() { _animating = false; }
}

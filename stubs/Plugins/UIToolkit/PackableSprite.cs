// Stands in for the UI toolkit's animated sprite base: a list of named frame animations (from the atlas
// data). Nothing is drawn, so PlayAnim, Play and SetState change nothing a caller reads.
using System.Collections.Generic;

/// <summary>One named animation of a sprite.</summary>
[System.Serializable]
public class SpriteAnimation
{
	public string name;
	/// <summary>Frames per second the animation plays at.</summary>
	public float framerate = 15f;
	/// <summary>Number of frames (from the atlas data).</summary>
	public int frameCount;

	/// <summary>Seconds one play of the animation lasts.</summary>
	public float GetDuration()
	{
		return framerate > 0f ? frameCount / framerate : 0f;
	}
}

public abstract class PackableSprite : SpriteRoot
{
	/// <summary>The animations the sprite's atlas data defines (empty when the art is missing).</summary>
	public List<SpriteAnimation> animations = new List<SpriteAnimation>();

	/// <summary>The animation of that name, or null when the sprite has none.</summary>
	public SpriteAnimation GetAnim(string name)
	{
		return animations.Find(a => a.name == name);
	}

	public void PlayAnim(string name) { }

	public void PlayAnim(int index) { }

	public void Play(int index) { }

	/// <summary>Shows the first frame of the animation at index without playing it.</summary>
	public void SetState(int index) { }
}

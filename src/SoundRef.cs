/*
 * Holds a sound's priority and volume multiplier and, after deserialization, resolves its clip ids
 * into SoundClipRef entries.
 */
using System.Collections.Generic;
public class SoundRef : ReferenceItem
{
	public int priority;
	public float volumeMultiplier;
	public List<string> audioClipsIds;
	public List<SoundClipRef> audioClips;
	public SoundRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		this.audioClips = new List<SoundClipRef>(this.audioClipsIds.Count);
		for (int i = 0; i < this.audioClipsIds.Count; i++)
		{
			// Empty ids and ids with no matching clip are skipped, so audioClips can be shorter
			// than audioClipsIds.
			if (!(this.audioClipsIds[i] == string.Empty))
			{
				SoundClipRef soundClipRef = Reference.Find<SoundClipRef>(this.audioClipsIds[i]);
				if (!(soundClipRef == null))
				{
					this.audioClips.Add(soundClipRef);
				}
			}
		}
	}
}

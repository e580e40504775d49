/// <summary>
/// Holds one audio clip name with its volume and its optional random pitch range.
/// </summary>
public class SoundClipRef : ReferenceItem
{
	public string clipName;
	public float volume;
	public bool useRandomPitch;
	public float minPitch;
	public float maxPitch;
	public SoundClipRef(string id) : base(id)
	{
	}
}

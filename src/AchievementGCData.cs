/*
 * Holds one achievement's saved progress and flags as XML attributes and looks up its reference
 * entry by refId on demand. Show marks it shown only once it is complete.
 */
using System.Xml.Serialization;

public class AchievementGCData
{
	[XmlAttribute("refId")]
	public string refId;

	[XmlAttribute("progress")]
	public int progress;

	[XmlAttribute("sent")]
	public bool sent;

	[XmlAttribute("complete")]
	public bool complete;

	[XmlAttribute("shown")]
	public bool shown;

	/// <summary>
	/// Passed by ref into the lookup on every GetReference call, so whatever the lookup stores here
	/// stays on this instance for the next call.
	/// </summary>
	AchievementGCRef _reference;
	bool _referenceValid = true;
	public AchievementGCRef GetReference()
	{
		return Reference.GetReferenceById<AchievementGCRef>(refId, ref _reference, ref _referenceValid);
	}
	
	public bool IsCompleted()
	{
		return complete;
	}

	public bool IsShown()
	{
		return shown;
	}

	public bool IsSent()
	{
		return sent;
	}
	
	public void Show()
	{
		if(IsCompleted()) shown = true;
	}
}

using System.Collections.Generic;
using System.Xml;

using Zenmetor.Localization;

/// <summary>
/// Effect an item gives its wearer. className names the ActorItemEffectProfile subclass that
/// applies it; upgrV1..3 are the per-upgrade steps of the three effect values.
/// </summary>
public class ItemEffectRef : ReferenceItem
{
	public string nameId;
	public string className;
	public XmlElement params_;
	public List<string> effects;
	public float upgrV1;
	public float upgrV2;
	public float upgrV3;

	public ItemEffectRef(string id) : base(id)
	{
	}

	public string name
	{
		get { return Strings.GetString(nameId); }
		private set {}
	}

	/// <summary>
	/// With assertion a missing id is logged as an error; without it the miss is silent.
	/// </summary>
	public static ItemEffectRef Find(string refId, bool assertion)
	{
		return assertion ? Reference.Get<ItemEffectRef>(refId) : Reference.Find<ItemEffectRef>(refId);
	}
}

/*
 * Describes one loading tip: its localized text id, splash data, a context in which it applies,
 * and tags. After deserialization, null and empty tags are dropped, so ["a", "", null] becomes
 * ["a"].
 */
using System.Collections.Generic;
using Zenmetor.Localization;
public class LoadingTipRef : ReferenceItem
{
	public enum Context
	{
		UNDEFINED,
		ANY,
		MAP,
		UI,
		DUNGEON
	}
	public string tipTextId;
	public string splashId;
	public string splashHero;
	public LoadingTipRef.Context context;
	public List<string> tags;
	public string key;
	public LoadingTipRef(string id) : base(id)
	{
	}
	public string tipText
	{
		get
		{
			// Looked up in the localization strings on every read; the setter does nothing.
			return Strings.GetString(this.tipTextId);
		}
		private set
		{
		}
	}
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		if (this.tags != null)
		{
			this.tags.RemoveAll((string a) => string.IsNullOrEmpty(a));
		}
	}
}

/// <summary>
/// A currency earned during an event and spent in its store.
/// </summary>
public class EventCurrencyRef : BaseCurrencyRef
{
	public EventCurrencyRef(string id) : base(id)
	{
	}
}

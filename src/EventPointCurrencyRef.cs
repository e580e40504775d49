/// <summary>
/// Event points: the score of an event, not shown among the rewards.
/// </summary>
public class EventPointCurrencyRef : BaseCurrencyRef
{
	public EventPointCurrencyRef(string id) : base(id)
	{
	}
}

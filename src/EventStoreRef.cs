using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The store of an event: the EventRewardRef records naming it in storeId.
/// </summary>
public class EventStoreRef : ReferenceItem
{
	public EventStoreRef(string id) : base(id)
	{
	}

	public List<EventRewardRef> GetItems()
	{
		return (from r in Reference.GetList<EventRewardRef>()
		where r.storeId == id
		select r).ToList<EventRewardRef>();
	}
}

using System;

/// <summary>
/// The running live event: its reference, its window (kept by the manager) and the logic of its
/// type (the specific).
/// </summary>
public class GameEvent
{
	private GameEventManager _mgr;
	private EventRef _eventRef;
	private GameEventSpecific _specific;

	public GameEvent(GameEventManager mgr, EventRef eventRef)
	{
		_mgr = mgr;
		_eventRef = eventRef;
	}

	public EventRef eventRef
	{
		get { return _eventRef; }
	}

	public string eventId
	{
		get { return _eventRef.id; }
	}

	public GameEventType type
	{
		get { return _eventRef.type; }
	}

	public DateTime startDate
	{
		get { return _mgr.currentEventStart; }
	}

	public DateTime endDate
	{
		get { return _mgr.currentEventEnd; }
	}

	/// <summary>
	/// Creates the logic of the event's type.
	/// </summary>
	public void Init()
	{
		switch (_eventRef.type)
		{
		case GameEventType.HEADHUNTER:
			_specific = new HeadHunterEventSpecific(_mgr, _eventRef.specificId);
			break;
		case GameEventType.DUNGEON_KEEPER:
			_specific = new DungeonKeeperEventSpecific(_mgr, _eventRef.specificId);
			break;
		}
		_specific.Init();
	}

	public GameEventSpecific GetSpecific()
	{
		return _specific;
	}

	public T GetSpecific<T>() where T : GameEventSpecific
	{
		return _specific as T;
	}

	public EventStoreRef GetStore()
	{
		return Reference.Get<EventStoreRef>(_eventRef.storeId);
	}
}

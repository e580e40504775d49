/*
 * Schedules timed game events and drives the active one from a 300 ms realtime tick. Init loads
 * the event references and the configured start date. Load restores the id of the last saved event
 * and, once the configured mission is complete, subscribes Update to the tick. Update waits for
 * server time, computes the current window with InitTimeData, creates the GameEvent via
 * InitActiveEvent, reconciles state saved in the previous session, forwards day changes, and ends
 * or starts events as their windows pass. Non-cycled events with fixed dates take priority;
 * otherwise a weekly window ending on Saturday rotates through the cycled events, and Save writes
 * the current event's id and serialized specific state to the core context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Zenmetor.Localization;

using Com.Zenmetor.Minigames;

public class GameEventManager
{
    public static string EventTimerId  = "EventTimer";
    
    protected App _app;
    protected GameEvent _currentEvent;
    /// <summary>
    /// Id of the event saved in the previous session. It stays non-empty until Update has either
    /// restored it into the current event or force-shut it down, and while it is set Save writes
    /// nothing.
    /// </summary>
    protected string _previousEventId;
    /// <summary>
    /// Non-cycled event chosen by InitTimeData for the current window, or null when the cycled
    /// rotation applies.
    /// </summary>
    protected EventRef _potentialEvent;
    /// <summary>
    /// MinValue means no start date is known, and InitTimeData then reports failure.
    /// </summary>
    protected DateTime _eventsStart = DateTime.MinValue;
    protected DateTime _currentEventEnd;
    protected DateTime _nextEventStart;
    protected DateTime _currentEventStart;
    /// <summary>
    /// Weekday seen on the previous tick, compared in Update to detect a calendar day change.
    /// </summary>
    protected DayOfWeek _previousDayOfWeek;
    protected bool _hasInitializedServerTimeDependency;
    protected List<EventRef> _cycledEvents = new List<EventRef>();
    protected List<EventRef> _nonCycledEvents = new List<EventRef>();
    protected bool _hasCycledEvents = false;
    /// <summary>
    /// Set once the configured mission is complete; notification scheduling waits on it.
    /// </summary>
    protected bool _cachedEventMissionCompleted = false;

    public GameEventManager ()
    {
    }

    public GameEvent currentEvent
    {
        get { return _currentEvent; }
    }

    public GameEventSpecific currentEventSpecific
    {
        // Requires an active event; with none, the call dereferences null and throws.
        get { return _currentEvent.GetSpecific<GameEventSpecific>(); }
    }

    public App app
    {
        get { return _app; }
    }
    
    public DateTime currentEventStart
    {
        get { return _currentEventStart; }
    }

    public DateTime currentEventEnd
    {
        get { return _currentEventEnd; }
    }

    public DateTime nextEventStart
    {
        get { return _nextEventStart; }
    }

    public DateTime eventsStart
    {
        get { return _eventsStart; }
    }

    /// <summary>
    /// Cleared when the application pauses, and set again by the first Update after resume that
    /// gets past the no-event branch.
    /// </summary>
    public bool hasUpdatedAfterResume { get; private set; }

    public int currentEventDay
    {
        get 
        {
            // Counts calendar days since the start day by removing the start's time of day to get
            // midnight of that day. A start on Saturday 14:00 and a current time of Monday 09:00
            // give 2 days 9 hours, which is day 2.
            var timeContant = new TimeSpan (0, _currentEventStart.Hour, _currentEventStart.Minute, _currentEventStart.Second, _currentEventStart.Millisecond);
            var offset = _currentEventStart.Subtract (timeContant);
            return TimeHelper.GetCurrentTime ().Subtract (offset).Days;
        }
    }	

    public bool currentDayLast
    {
        // True when less than one whole day remains before the end. TimeSpan.Days truncates, so 23
        // hours left gives 0, and an end already passed gives zero or a negative count, which is
        // also true.
        get { return (_currentEventEnd - TimeHelper.GetCurrentTime()).Days < 1; }
    }	

    #region Initialization

    public void Init (App app)
    {
        _app = app;
        _currentEvent = null;

        // The configured start date is parsed with the invariant culture, so its format does not
        // depend on the device locale; an unparsable string makes DateTime.Parse throw.
        _eventsStart = DateTime.Parse(_app.uiCtx.GetConfigItem().eventStartDate, CultureInfo.InvariantCulture.DateTimeFormat);

        _cycledEvents = Reference.GetList<EventRef>().FindAll(i => i.isCycled);
        _nonCycledEvents = Reference.GetList<EventRef>().FindAll(i => !i.isCycled);
        // The non-cycled list is kept in start-date order for notification scheduling.
        _nonCycledEvents.Sort((a, b) => a.startDate.CompareTo (b.startDate));

        _hasCycledEvents = _cycledEvents.Count != 0;
    }

    public void Reset ()
    {
        // Unsubscribes from the tick and drops the app, after which Save returns early and Load
        // reports failure.
        _app.unityApplication.OnRealtimeUpdate300Ms -= Update;
        _app = null;
    }

    public void Save ()
    {
        if (_app == null)
        {
            return;
        }

        // While saved state from the previous session is still pending, writing is skipped so that
        // state is not overwritten before Update restores or shuts it down.
        if (string.IsNullOrEmpty (_previousEventId))
        {
            _app.coreCtx.eventsData.lastEventId = _currentEvent != null ? _currentEvent.eventId : null;
            _app.coreCtx.eventsData.specificData = _currentEvent != null ? _currentEvent.GetSpecific ().Serialize () : null;
        }
    }

    public bool Load ()
    {
        if (_app == null)
        {
            Debug.LogWarning("GameEventManager is trying to load not being initialized.");
            return false;
        }
        _previousEventId = _app.coreCtx.eventsData.lastEventId;

        // Update only runs once the configured mission is complete; otherwise
        // HandleRequiredMissionCompleted subscribes it later.
        var mission = _app.coreCtx.missionManager.GetMissionById(_app.uiCtx.GetConfigItem().eventRequireMissionCompleted);
        if (mission != null && mission.isCompleted)
        {
            _cachedEventMissionCompleted = true;
            _app.unityApplication.OnRealtimeUpdate300Ms += Update;
        }
        else
        {
            //waits for notification
        }

        return true;
    }

    public void HandleRequiredMissionCompleted()
    {
        _cachedEventMissionCompleted = true;
        // Removing before adding keeps a single subscription if Load already subscribed or this
        // method runs twice.
        _app.unityApplication.OnRealtimeUpdate300Ms -= Update;
        _app.unityApplication.OnRealtimeUpdate300Ms += Update;
    }

    #endregion

    #region Logic

    EventRef GetNearestNonCycledEvent ()
    {
        return GetNearestNonCycledEvent (null);
    }

    /// <summary>
    /// Among non-cycled events whose end lies after the reference time (now, or the predecessor's
    /// end), picks the one with the earliest start by scanning the unsorted reference list. For A
    /// (1st to 5th) and B (3rd to 10th) with now on the 4th, both qualify and A wins; with A as
    /// predecessor only B qualifies. Returns null when no event ends later.
    /// </summary>
    EventRef GetNearestNonCycledEvent (EventRef predecessorEvent)
    {
        var allEvents = Reference.GetList<EventRef>();
        EventRef potentialEvent = null;

        DateTime predecessorEvenEndDate = predecessorEvent == null ? TimeHelper.GetCurrentTime() : predecessorEvent.endDate;

        foreach (EventRef ev in allEvents)
        {
            if(ev.isCycled)
                continue;

            if(potentialEvent == null && ev.endDate > predecessorEvenEndDate)
            {
                potentialEvent = ev;
            }
            else if(ev.endDate > predecessorEvenEndDate && ev.startDate < potentialEvent.startDate)
            {
                potentialEvent = ev;
            }
        }

        return potentialEvent;
    }

    void ResetCurrentEvent()
    {
        _currentEvent = null;

        // A MinValue end and MaxValue starts describe a state with no window. Update treats the
        // MinValue end, whose Ticks are 0, as uninitialized and retries InitTimeData on later
        // ticks.
        _currentEventEnd = DateTime.MinValue;
        _nextEventStart = DateTime.MaxValue;
        _currentEventStart = DateTime.MaxValue;
    }


    //Returns false if data was not initialized successfully
    bool InitTimeData()
    {
        // Starting from the no-window state means every false return leaves the end at MinValue,
        // so Update retries on its next tick.
        _currentEventEnd = DateTime.MinValue;
        _nextEventStart = DateTime.MaxValue;
        _currentEventStart = DateTime.MaxValue;

        if(_eventsStart == DateTime.MinValue || !TimeHelper.HasTime())
        {
            return false;
        }

        var now = TimeHelper.GetCurrentTime();

        //No events yet.
        if(now < _eventsStart)
        {
            return false;
        }

        // The weekly cycled window ends on the next Saturday. The following window starts after
        // the configured pause, and the current one started seven days before that next start.
        DateTime cycledEventEnd = TimeHelper.GetNextDay(DayOfWeek.Saturday);
        DateTime cycledEventNextStart = cycledEventEnd.Add(new TimeSpan (_app.uiCtx.GetConfigItem().eventDefaultPauseHours,0,0));
        DateTime cycledEventStart = cycledEventNextStart.Add (new TimeSpan (7, 0, 0, 0).Negate ());

        EventRef potentialEvent = GetNearestNonCycledEvent();

        //There are non cycled events which we will use
        if(potentialEvent != null)
        {
            //nearest non cyceld event is active - its end date determines act and next start time
            //next non cycled is active - its start date determines end of cycled event
            //next non cycled is active on sunday - for sunday start of non cycled event, the preceding cycled must stop
            //we are between cycled event start and end - take non cycled start and end date
            //non cycled is between current cycled start and end date
            if(TimeHelper.IsInRange(potentialEvent.startDate, potentialEvent.endDate, now)
               || TimeHelper.IsInRange(potentialEvent.startDate, potentialEvent.endDate, cycledEventEnd)
               || TimeHelper.IsInRange(potentialEvent.startDate, potentialEvent.endDate, cycledEventStart)
               || TimeHelper.IsInRange(cycledEventStart, cycledEventEnd, potentialEvent.startDate)
               || TimeHelper.IsInRange(cycledEventStart, cycledEventEnd, potentialEvent.endDate)
               )
            {
                _currentEventStart = potentialEvent.startDate;
                _currentEventEnd = potentialEvent.endDate;
                
                _nextEventStart = TimeHelper.GetNextDay(_currentEventEnd, DayOfWeek.Saturday);
                _potentialEvent = potentialEvent;

                // The next start is the start of the following non-cycled event, or MaxValue when
                // there is none.
                var nextNonCycled = GetNearestNonCycledEvent(potentialEvent);
                if(nextNonCycled != null)
                {
                    _nextEventStart = nextNonCycled.startDate;
                }
                else
                {
                    _nextEventStart = DateTime.MaxValue;
                }
            }
            else if(_hasCycledEvents)
            {
                //We are in between non cycled and cycled, pick cycled
                _currentEventEnd = cycledEventEnd;
                _nextEventStart = cycledEventNextStart;
                _currentEventStart = cycledEventStart;

                _potentialEvent = null;
            }
            else
            {
                // The non-cycled event does not overlap the cycled window and no cycled events
                // exist, so no window is set.
                ResetCurrentEvent();
            }
        }
        else
        {
            if(!_hasCycledEvents)
            {
                ResetCurrentEvent();
                _potentialEvent = null;

                // With no events of either kind, the tick handler is removed so Update stops
                // polling.
                _app.unityApplication.OnRealtimeUpdate300Ms -= Update;
            }

            _currentEventEnd = cycledEventEnd;
            _nextEventStart = cycledEventNextStart;
            _currentEventStart = cycledEventStart;

            _potentialEvent = null;
        }
        return true;
    }

    /// <summary>
    /// Creates and initializes the GameEvent for the current window from _potentialEvent, or from
    /// the cycled rotation when that is null. No event is created when there are no cycled events.
    /// </summary>
    void InitActiveEvent()
    {
        EventRef eventRef = null;

        //There is no non cycled event
        if (_potentialEvent == null)
        {
            List<EventRef> cycledPool = new List<EventRef>(Reference.GetList<EventRef>());
            if (cycledPool.Count == 0)
            {
                ResetCurrentEvent();
                return;
            }

            cycledPool.RemoveAll(evt => !evt.isCycled);

            if (cycledPool.Count == 0)
            {
                ResetCurrentEvent();
                return;
            }

            TimeSpan timeSinceServerStart = TimeHelper.GetCurrentTime().Subtract(_eventsStart);
            // Picks the rotation slot from whole hours since the events start, divided by the
            // configured duration. For example, 400 hours with a 168-hour duration gives slot 2,
            // and with three cycled events the index is 2 % 3 = 2. The pool keeps reference-list
            // order.
            int dayOfDurationsSinceStart = (int)(Math.Floor(timeSinceServerStart.TotalHours) / _app.uiCtx.GetConfigItem().eventDefaultDurationHours);

            int eventIndex = dayOfDurationsSinceStart % cycledPool.Count;
            eventRef = cycledPool[eventIndex];
        }
        else
        {
            eventRef = _potentialEvent;
        }

        _currentEvent = new GameEvent(this, eventRef);
        _currentEvent.Init();
    }

    void HandleEventEnd()
    {
        // The specific's end logic runs before the event is dropped. InitTimeData then computes
        // the following window, and the no-event branch of Update creates the next event on a
        // later tick once that window opens.
        _currentEvent.GetSpecific().EndEventLogic();
        _currentEvent = null;
        
        InitTimeData();
        
        _app.saveFlags.Set(SaveManager.SaveType.Core);
    }
    
    void HandleEventStart()
    {
        if (_currentEvent != null)
        {
            return;
        }

        InitActiveEvent ();
        _app.saveFlags.Set(SaveManager.SaveType.Core);

		if(_currentEvent == null)
		{
			return;
		}
    }

    void ForcePreviousEventShutdown ()
    {
        // Rebuilds the event saved in the last session, restores its serialized state and
        // force-shuts it down. Clearing the id keeps this to one run and lets Save write again.
        EventRef eventRef = Reference.Get<EventRef> (_previousEventId);
        var ev = new GameEvent (this, eventRef);
        ev.Init ();
        ev.GetSpecific ().Deserialize (_app.coreCtx.eventsData.specificData);
        ev.GetSpecific ().ForceShutdown ();
        _previousEventId = null;
    }
    
    void LoadCurrentEvent ()
    {   
        // Restores saved state only into the same event that was saved; clearing the id afterwards
        // keeps it to a single restore.
        if(_currentEvent == null || string.IsNullOrEmpty (_previousEventId) || _currentEvent.eventId != _previousEventId)
        {
            return;
        }

        _currentEvent.GetSpecific ().Deserialize (_app.coreCtx.eventsData.specificData);

        _previousEventId = null;
    }

    public void ClearCurrentEventCurrency()
    {
        if(_currentEvent == null)
        {
            return;
        }

        // Sets the player's balance of each currency named by the current event to zero, skipping
        // empty names.
        var currencies = _currentEvent.eventRef.eventCurrencies;
        foreach(var currency in currencies)
        {
            if(string.IsNullOrEmpty(currency))
            {
                continue;
            }

            _app.coreCtx.player.SetCurrency(0, currency);
        }
    }

    #endregion

    #region Engine

    //Initializes data dependant on server time
    protected void OnServerTimeAvailable ()
    {
        // Seeding the weekday here keeps the first tick from reporting a day change.
        _previousDayOfWeek = TimeHelper.GetCurrentDayOfTheWeek ();

        _app.gameNotifications.ResetLocalNotifications ();
    }

    public void Update ()
    {
        if(!TimeHelper.HasTime())
        {
            return;
        }

        // Runs once, on the first tick that has server time.
        if(!_hasInitializedServerTimeDependency)
        {
            _hasInitializedServerTimeDependency = true;
            OnServerTimeAvailable ();
        }

        var now = TimeHelper.GetCurrentTime ();

        if (_currentEvent == null)
        {
            //We dont have any event and have not been initialized yet.
            if(_currentEventEnd.Ticks == 0 || _nextEventStart.Ticks == 0)
            {
                //Cant initialize yet.
                if(!InitTimeData())
                {
                    return;
                }
            }  

            // An event is only created strictly inside its window; outside it, this branch keeps
            // returning until the window opens.
            if(now < _currentEventEnd && now > _currentEventStart)
            {
                InitActiveEvent();
            }

            return;
        }

        // Saved state from the previous session is reconciled once an event exists: a different
        // event is shut down, and the same event gets its state back.
        if (_currentEvent != null && !string.IsNullOrEmpty (_previousEventId))
        {
            if (_currentEvent.eventId != _previousEventId)
            {
                ForcePreviousEventShutdown ();
            }
            else
            {
                LoadCurrentEvent ();
            }
        }

        DayOfWeek newDow = TimeHelper.GetCurrentDayOfTheWeek ();

        if (newDow != _previousDayOfWeek)
        {
            _previousDayOfWeek = newDow;
            if (_currentEvent != null)
            {
                _currentEvent.GetSpecific ().HandleDayChange ();
            }
        }
            
        if (now > _currentEventEnd)
        {
            HandleEventEnd ();
        }
        else if (_currentEvent == null && now >= _nextEventStart)  
        {
            HandleEventStart ();
        }

        if (!hasUpdatedAfterResume)
        {
            hasUpdatedAfterResume = true;
        }
    }

    #endregion

    #region Notifications

    /// <summary>
    /// Schedules reminders only for non-cycled events not yet ended, and only after server time is
    /// known and the mission condition has passed.
    /// </summary>
    public void AddEventNotifications (List<GameNotifications.LocalNotification> notifications)
    {
        if(!_hasInitializedServerTimeDependency || !_cachedEventMissionCompleted)
        {
            return;
        }

        var now = TimeHelper.GetCurrentTime ();

        foreach (EventRef ev in _nonCycledEvents)
        {
            if (ev.endDate < now)
            {
                continue;
            }

            TimeSpan startsIn = ev.startDate.Subtract (now);
            TimeSpan endsIn = ev.endDate.Subtract (now);

            if (startsIn > TimeSpan.Zero)
            {
                var newEvent = new GameNotifications.LocalNotification (startsIn, 
                                                                        Strings.GetStringFormat ("IDS_LN_NEW_EVENT", ev.name), LocalNotificationType.EVENT);

                notifications.Add (newEvent);
            }

            // eventDays is the event length rounded up; remainingDays is the whole days left,
            // capped at that length. With 2 days 6 hours left, remainingDays is 2.
            int eventDays = Mathf.CeilToInt ((float)ev.endDate.Subtract (ev.startDate).TotalDays);
            int remainingDays = Mathf.Min(endsIn.Days, eventDays);

            if(ev.type == GameEventType.HEADHUNTER)
            {
                // Head hunter reminders fall at the event's end time of day on each remaining day.
                // With 2 days 6 hours left, i = 0 gives 6 hours, i = 1 gives 1 day 6 hours and i =
                // 2 the end itself. Each slot but the last gets a new-day reminder, and each gets
                // a day-end reminder four hours earlier if that is still in the future.
                for (int i = 0; i <= remainingDays; ++i)
                {
                    var daysRemainingEnd = new TimeSpan(remainingDays - i, 0, 0, 0);

                    TimeSpan when = endsIn.Subtract(daysRemainingEnd);
                    TimeSpan whenEventEnds = when.Subtract(new TimeSpan(4,0,0));

                    if (i != remainingDays)
                    {
                        var newDayNotification = new GameNotifications.LocalNotification (when, Strings.GetString ("IDS_LN_HHEVENT_NEWDAY"), LocalNotificationType.EVENT);
                        notifications.Add (newDayNotification);
                    }

                    if (whenEventEnds > TimeSpan.Zero)
                    {
                        var dayEndedNotification = new GameNotifications.LocalNotification (whenEventEnds, 
                                                                         Strings.GetString ("IDS_LN_HHEVENT_DAYEND"), LocalNotificationType.EVENT);
                        notifications.Add (dayEndedNotification);
                    }
                }


            }

            // When at least a full day remains, a reminder fires 24 hours before the end.
            if (remainingDays >= 1)
            {
                TimeSpan endsInLast24Hours = endsIn.Subtract(TimeSpan.FromDays(1));
                var endingEvent = new GameNotifications.LocalNotification (endsInLast24Hours,
                                                                           Strings.GetString ("IDS_LN_EVENT_ENDS"), LocalNotificationType.EVENT);
                notifications.Add (endingEvent);
            }
        }
    }

    #endregion

    #region App lifecycle

    public void Handle_ApplicationPause (bool pause)
    {
        if (pause)
        {
            hasUpdatedAfterResume = false;
        }
    }

    #endregion

    #region Utils

    public DayOfWeek EventDayToWeekDay (int eventDayIndex)
    {
        // Maps an event day index to a weekday, counting from the start's weekday. A Saturday
        // start (6) and index 2 give (6 + 2) % 7 = 1, which is Monday.
        return (DayOfWeek)(((int)_currentEventStart.DayOfWeek + eventDayIndex) % 7);
    }

    #endregion

    #region Logger

    /// <summary>
    /// Nested logger singleton named for game events and set to the WARN level.
    /// </summary>
    public class Logger : LoggerSingleton<Logger> {
        public Logger () : base() { 
            SetLoggerName ("GameEvents");
            SetLevel (LogLevel.WARN);
        }
    }
    
    #endregion
}

// Stands in for the analytics SDK's event call: events are kept in memory, in order, and sent nowhere.
using System.Collections.Generic;

public static class CFlurry
{
    public sealed class LoggedEvent
    {
        internal LoggedEvent(string name, IReadOnlyDictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }
        public IReadOnlyDictionary<string, object> Parameters { get; }
    }

    static readonly List<LoggedEvent> _events = new List<LoggedEvent>();

    /// <summary>Every event logged so far.</summary>
    public static IReadOnlyList<LoggedEvent> Events
    {
        get { return _events.AsReadOnly(); }
    }

    public static void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        var copy = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
        _events.Add(new LoggedEvent(eventName, copy));
    }
}

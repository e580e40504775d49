// Stands in for the analytics SDK's event call: there is no service to reach, so each event is only
// written to the engine's log and sent nowhere.
using System.Collections.Generic;
using System.Linq;

public static class CFlurry
{
    public static void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        UnityEngine.Debug.Log("[analytics] " + eventName + " " + values);
    }
}

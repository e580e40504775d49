// Stands in for the analytics SDK's event call: there is no service to reach, so events are sent nowhere.
using System.Collections.Generic;

public static class CFlurry
{
    public static void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
    }
}

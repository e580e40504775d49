/*
 * Starts a Flurry session once and passes events to Flurry after that.
 */
using System.Collections.Generic;
using System.Text;

public static class FlurryAnalytics
{
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("App.Flurry");
        }
    }

    private static bool _isInit = false;

    // Methods
    public static void Init()
    {        
        // Repeated calls do nothing, so the session is started once.
        if (!_isInit)
        {
            AStats.Init();
            AStats.Flurry.StartSession();
            _isInit = true;
        }
    }

    public static void LogEvent(string eventName, Dictionary<string, object> eventParams)
    {
        // Events logged before Init are dropped without error.
        if (_isInit)
        {
            // Builds text such as "Level: { id='3',  }" from the event name and its parameters;
            // CFlurry receives the original dictionary.
            StringBuilder parameters = new StringBuilder(eventName);
            parameters.Append(": {");
            // A null eventParams throws here.
            foreach (var param in eventParams)
            {
                parameters.Append(string.Format(" {0}='{1}', ", param.Key, param.Value));
            }
            parameters.Append(" }");
            
            CFlurry.LogEvent(eventName, eventParams);
        }
    }
}

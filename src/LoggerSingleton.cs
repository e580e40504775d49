using System.Collections.Generic;
using Logging;

/// <summary>
/// Base of the game's named loggers, one instance per logger class T: a name, a level and the
/// handlers the messages go to. Propagate tells whether messages also go up to parent loggers.
/// </summary>
public class LoggerSingleton<T> where T : LoggerSingleton<T>
{
    /// <summary>
    /// Levels under the names the loggers use.
    /// </summary>
    public static class Level
    {
        public const LogLevel INFO = LogLevel.INFO;
        public const LogLevel Warning = LogLevel.WARN;
    }

    public static bool Propagate = true;

    private string _loggerName = typeof(T).Name;
    private LogLevel _level = LogLevel.DEBUG;
    private readonly List<IHandler> _handlers = new List<IHandler>();

    protected void SetLoggerName(string loggerName)
    {
        _loggerName = loggerName;
    }

    protected void SetLevel(LogLevel level)
    {
        _level = level;
    }

    public int GetHandlerCount()
    {
        return _handlers.Count;
    }

    public IHandler GetHandler(int index)
    {
        return _handlers[index];
    }

    public void AddHandler(IHandler handler)
    {
        _handlers.Add(handler);
    }

    public void RemoveHandler(IHandler handler)
    {
        _handlers.Remove(handler);
    }
}

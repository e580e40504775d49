/// <summary>
/// Severity of a log message; a logger passes on messages at or above its level.
/// </summary>
public enum LogLevel
{
    DEBUG,
    INFO,
    WARN,
    ERROR,
}

/// <summary>
/// Custom dedicated logger for QualitySetter class
/// </summary>
public class QualityLogger : LoggerSingleton<QualityLogger>
{
	/// <summary>
	/// The logger name is set on construction, so every QualitySetter message carries it.
	/// </summary>
	public QualityLogger()
	{
		SetLoggerName("App.QualitySetter");
	}
}

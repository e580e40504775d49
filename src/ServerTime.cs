using System;

/// <summary>
/// Time told by the game server, carried forward with the local clock. The server is asked once,
/// the first time the time is wanted.
/// </summary>
public static class ServerTime
{
	private static DateTime _serverUtc = DateTime.MinValue;
	private static DateTime _receivedAtUtc = DateTime.MinValue;

	public static DateTime GetCurrentUTCTime()
	{
		if (_serverUtc == DateTime.MinValue)
		{
			_serverUtc = TimeServer.GetUTCTime();
			_receivedAtUtc = DateTime.UtcNow;
		}
		return _serverUtc + (DateTime.UtcNow - _receivedAtUtc);
	}

	public static DateTime GetCurrentLocalTime()
	{
		DateTime utc = GetCurrentUTCTime();
		if (utc == DateTime.MinValue)
			return DateTime.MinValue;
		return utc.ToLocalTime();
	}
}

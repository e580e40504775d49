using System;

/// <summary>
/// Time told by the game server, carried forward with the local clock. It is DateTime.MinValue
/// while no server has told the time.
/// </summary>
public static class ServerTime
{
	private static DateTime _serverUtc = DateTime.MinValue;
	private static DateTime _receivedAtUtc = DateTime.MinValue;

	public static DateTime GetCurrentUTCTime()
	{
		if (_serverUtc == DateTime.MinValue)
			return DateTime.MinValue;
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

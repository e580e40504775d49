// Stands in for the game's time server, which tells the game the trusted time so that timers, events
// and missions don't follow the phone's own clock. The real server can't be reached from here: this
// one tells this machine's UTC clock.
using System;

/// <summary>
/// The time server: what it tells is the current time in UTC.
/// </summary>
public static class TimeServer
{
	/// <summary>
	/// This machine's UTC clock.
	/// </summary>
	public static DateTime GetUTCTime()
	{
		return DateTime.UtcNow;
	}
}

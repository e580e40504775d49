// Stands in for the content server that the game's dynamic content pipeline asks for new content and
// for forced-update notices. The real server can't be reached from here: this one publishes nothing,
// so every check finds no update.

/// <summary>
/// What the content server publishes. All of it starts empty: no content newer than what the build
/// ships with, no notice that the running build is obsolete or deprecated, no update address.
/// </summary>
public static class DynamicContentServer
{
	/// <summary>
	/// Version of the newest content published; 0 is the content the build ships with.
	/// </summary>
	public static int contentVersion;

	/// <summary>
	/// Set when the running build is no longer supported and must be updated to go on.
	/// </summary>
	public static bool buildObsolete;

	/// <summary>
	/// Set when a newer build is offered.
	/// </summary>
	public static bool buildDeprecated;

	/// <summary>
	/// Where the newer build is to be had.
	/// </summary>
	public static string updateURL;
}

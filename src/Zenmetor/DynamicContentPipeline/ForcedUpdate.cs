namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// The content server's notices about the running build: whether it must be updated to go on,
	/// whether a newer build is offered, and where to get it.
	/// </summary>
	public static class ForcedUpdate
	{
		public static bool NeedToQuit()
		{
			return DynamicContentServer.buildObsolete;
		}

		public static bool NeedToUpdate()
		{
			return DynamicContentServer.buildDeprecated;
		}

		public static string GetUpdateURL()
		{
			return DynamicContentServer.updateURL;
		}
	}
}

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Checks the content server for content newer than the content in use.
	/// </summary>
	public static class DynamicContent
	{
		/// <summary>
		/// Version of the content in use; 0 is the content the build ships with.
		/// </summary>
		private static int _contentVersion = 0;

		/// <summary>
		/// True when the server publishes newer content than the content in use.
		/// </summary>
		public static bool CheckForUpdates()
		{
			return DynamicContentServer.contentVersion > _contentVersion;
		}
	}
}

/*
 * Holds a notification's text id and its day count, and resolves the localized text when read.
 */
using Zenmetor.Localization;
public class NotificationRef : ReferenceItem
{
	public string messageId;
	public int daysPassed;
	public NotificationRef(string id) : base(id)
	{
	}
	public string message
	{
		get
		{
			return Strings.GetString(this.messageId);
		}
		private set
		{
		}
	}
}

namespace Logging
{
    /// <summary>
    /// Lays out a message by MessageFormat, where {0} stands for the message.
    /// </summary>
    public class SimpleFormatter
    {
        public string MessageFormat = "{0}";
    }
}

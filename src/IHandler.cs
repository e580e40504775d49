namespace Logging
{
    /// <summary>
    /// Place a logger's messages go to, laid out by its formatter.
    /// </summary>
    public interface IHandler
    {
        void SetFormatter(SimpleFormatter formatter);
    }
}

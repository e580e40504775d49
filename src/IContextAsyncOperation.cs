/// <summary>
/// Progress of a context's loading work as the Loader polls it: progress from 0 to 1, and isDone
/// once the work is complete.
/// </summary>
public interface IContextAsyncOperation
{
    bool isDone { get; }
    float progress { get; }
}

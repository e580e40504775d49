/// <summary>
/// Marks a handler that gives a position.
/// </summary>
public interface IPositionHandler
{
}

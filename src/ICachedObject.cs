/// <summary>
/// An object ObjectCache keeps for reuse: Create takes the constructor's arguments again and
/// Destroy clears it before it goes back to the cache.
/// </summary>
public interface ICachedObject
{
	void Create(params object[] args);

	void Destroy();
}

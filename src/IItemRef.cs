/// <summary>
/// A reference that can be looted or owned as an item: a plain ItemRef or a RunicRef.
/// </summary>
public interface IItemRef
{
	string GetId();
	bool IsRunic();
	ItemRef GetItemRef();
	RunicRef GetRunicRef();
}

/// <summary>
/// Something that acts on an actor for a while (a buff, a satelite, an ability profile) and that
/// the ability resolver can compare, copy and stack.
/// </summary>
public interface IInfluence
{
	/// <summary>
	/// True when influence has the same source and kind, so the two are not applied side by side.
	/// </summary>
	bool IsTheSame(IInfluence influence);

	/// <summary>
	/// A fresh copy to apply to another actor.
	/// </summary>
	IInfluence MakeTheSame();

	bool IsStackable { get; }

	/// <summary>
	/// Called on the running influence when the same one is applied again.
	/// </summary>
	void Stack();
}

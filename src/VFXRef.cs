/// <summary>
/// Holds the prefab names and the attach node for one visual effect.
/// </summary>
public class VFXRef : ReferenceItem
{
	public string prefabNameHF;
	public string prefabNameLF;
	public string attachToNode;
	public VFXRef(string id) : base(id)
	{
	}
}

/// <summary>
/// A model (a weapon, a shield) or an effect to attach to a dummy of a character, with the visual
/// effect to add to it, if any.
/// </summary>
public class ExtraModelData
{
	public string prefabName;
	public DummyMgr.Type dummyType;
	public VFXRef vfxRef;

	public ExtraModelData(string prefabName, DummyMgr.Type dummyType, VFXRef vfxRef)
	{
		this.prefabName = prefabName;
		this.dummyType = dummyType;
		this.vfxRef = vfxRef;
	}
}

/// <summary>
/// An artefact held in hand; its main property adds to both hands' damage.
/// </summary>
public class HandArtefactItemRef : ItemRef
{
	public HandArtefactItemRef(string id) : base(id)
	{
	}
}

/// <summary>
/// Bones of the area effect meshes: the fixed one, raised a little over the ground, and the one
/// the animation moves.
/// </summary>
public enum MeshDataBone
{
	heightened,
	dynamic
}

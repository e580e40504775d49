using UnityEngine;

/// <summary>
/// Settings of a character's model: the materials added to each of its meshes (blinking,
/// silhouette), the light probes and where its health bar sits.
/// </summary>
public class CharacterMeshSetup : MonoBehaviour
{
	public int blinkingMaterialIndex;
	public int silhouetteMaterialIndex;
	public Material[] materialsToAddToEachMesh = new Material[0];
	public bool shouldSetUsingLightProbes;
	public Vector3 healthBarOffset;
	public float healthBarScale = 1f;
}

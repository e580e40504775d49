/*
 * Immutable pair of a drag prefab and a radius, fixed in the constructor.
 */
using UnityEngine;

public class AbilityDragProfile {

	public GameObject dragPrefab {get; private set;}

	public float radius {get; private set;}

	public AbilityDragProfile(GameObject dragPrefab, float radius)
	{
		this.dragPrefab = dragPrefab;
		this.radius = radius;
	}
}

/*
 * Holds tier coefficients for five rarities, for plain and for runic items. After deserialization
 * it copies them into arrays in which index 0 holds rarity 1.
 */
using UnityEngine;
public class TierRef : ReferenceItem
{
	public int number;
	public float KRarity1;
	public float KRarity2;
	public float KRarity3;
	public float KRarity4;
	public float KRarity5;
	public float KRunicRarity1;
	public float KRunicRarity2;
	public float KRunicRarity3;
	public float KRunicRarity4;
	public float KRunicRarity5;
	public float[] KRarities;
	public float[] KRunicRarities;
	public TierRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		KRarities = new float[]
		{
			KRarity1,
			KRarity2,
			KRarity3,
			KRarity4,
			KRarity5
		};
		KRunicRarities = new float[]
		{
			KRunicRarity1,
			KRunicRarity2,
			KRunicRarity3,
			KRunicRarity4,
			KRunicRarity5
		};
		// The arrays are filled before the base deserialization step runs.
		base.OnDeserialized();
	}
}

/*
 * Holds six base values and six effect-value strings for one component of a runic item. After
 * deserialization, index 0 of bases and effectValues holds the values from field 1, and so on up
 * to index 5 for field 6.
 */
using UnityEngine;
public class RunicStatesRef : ReferenceItem
{
	public string runicItemId;
	public string itemId;
	public int base1;
	public int base2;
	public int base3;
	public int base4;
	public int base5;
	public int base6;
	public string effectValues1;
	public string effectValues2;
	public string effectValues3;
	public string effectValues4;
	public string effectValues5;
	public string effectValues6;
	public int[] bases;
	public float[][] effectValues;
	public ItemRef itemRef;
	public RunicStatesRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		this.bases = new int[]
		{
			this.base1,
			this.base2,
			this.base3,
			this.base4,
			this.base5,
			this.base6
		};
		// Each effect string is parsed by Reference.ParseFloatValues, called with 3 for every
		// entry.
		this.effectValues = new float[][]
		{
			Reference.ParseFloatValues(this.effectValues1, 3),
			Reference.ParseFloatValues(this.effectValues2, 3),
			Reference.ParseFloatValues(this.effectValues3, 3),
			Reference.ParseFloatValues(this.effectValues4, 3),
			Reference.ParseFloatValues(this.effectValues5, 3),
			Reference.ParseFloatValues(this.effectValues6, 3)
		};
	}
}

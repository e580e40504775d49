/*
 * Holds five XP values for one runic progress step and, after deserialization, copies them into an
 * array so that xp[0] is xp1 and xp[4] is xp5.
 */
using UnityEngine;
public class RunicProgressRef : ReferenceItem
{
	public int number;
	public int xp1;
	public int xp2;
	public int xp3;
	public int xp4;
	public int xp5;
	public int[] xp;
	public RunicProgressRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		this.xp = new int[]
		{
			this.xp1,
			this.xp2,
			this.xp3,
			this.xp4,
			this.xp5
		};
	}
}

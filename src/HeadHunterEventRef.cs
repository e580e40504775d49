using System.Collections.Generic;

/// <summary>
/// Settings of a head hunter event: its blocks of missions.
/// </summary>
public class HeadHunterEventRef : ReferenceItem
{
	/// <summary>
	/// Ids of the mission blocks.
	/// </summary>
	public List<string> missionBlocks;

	public List<MissionBlockRef> missionBlockRefs;

	public HeadHunterEventRef(string id) : base(id)
	{
	}

	/// <summary>
	/// Needs the MissionBlockRef records; unknown ids are dropped.
	/// </summary>
	public override void OnDeserialized()
	{
		base.OnDeserialized();
		missionBlockRefs = new List<MissionBlockRef>();
		if (missionBlocks != null)
		{
			foreach (var blockId in missionBlocks)
			{
				var block = Reference.Find<MissionBlockRef>(blockId);
				if (block != null)
					missionBlockRefs.Add(block);
			}
		}
	}
}

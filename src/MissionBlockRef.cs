/*
 * Holds mission id lists for up to eight tiers plus unlock days. After deserialization it gathers
 * the eight per-tier lists into tierMissions so that a tier can be read by index.
 */
using System.Collections.Generic;
public class MissionBlockRef : ReferenceItem
{
	public List<string> tier1Missions;
	public List<string> tier2Missions;
	public List<string> tier3Missions;
	public List<string> tier4Missions;
	public List<string> tier5Missions;
	public List<string> tier6Missions;
	public List<string> tier7Missions;
	public List<string> tier8Missions;
	/// <summary>
	/// Index 0 holds tier 1 and index 7 holds tier 8; an entry is null wherever that tier field was
	/// left unset.
	/// </summary>
	public List<List<string>> tierMissions = new List<List<string>>();
	public int[] unlockDays;
	public MissionBlockRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		// Cleared first so that deserializing again does not append a second set of eight lists.
		this.tierMissions.Clear();
		this.tierMissions.Add(this.tier1Missions);
		this.tierMissions.Add(this.tier2Missions);
		this.tierMissions.Add(this.tier3Missions);
		this.tierMissions.Add(this.tier4Missions);
		this.tierMissions.Add(this.tier5Missions);
		this.tierMissions.Add(this.tier6Missions);
		this.tierMissions.Add(this.tier7Missions);
		this.tierMissions.Add(this.tier8Missions);
	}
}

/*
 * Holds one mission's definition as serialized fields: source, battles and targets, category,
 * requirements such as hero and stars, dependencies, images, tier and event id.
 */
using System.Collections.Generic;
public class MissionRef : ReferenceItem
{
	public string sourceEntityId;
	public List<string> battleIds;
	public List<string> targetEntityIds;
	public MissionCategory category;
	public int village;
	public string blockerId;
	public string requiredHeroId;
	public string previewHeroId;
	public int requiredStars;
	public bool isElite;
	public int minDependencies;
	/// <summary>
	/// Both lists start empty rather than null.
	/// </summary>
	public List<string> requires = new List<string>();
	public List<string> dependsOn = new List<string>();
	public string leftImage;
	public string rightImage;
	public int tier;
	public string eventId;
	public MissionRef(string id) : base(id)
	{
	}
}

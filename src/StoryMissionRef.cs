/*
 * Groups a story mission's waves by scene after deserialization: storeWaves[scene - 1] lists that
 * scene's waves in wave order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
public class StoryMissionRef : ReferenceItem
{
	public List<List<StoryWaveRef>> storeWaves = new List<List<StoryWaveRef>>();
	public StoryMissionRef(string id) : base(id)
	{
	}
	public override void OnDeserialized()
	{
		this.storeWaves.Clear();
		string refId_ = this.id;
		List<StoryWaveRef> list = (from x in Reference.GetList<StoryWaveRef>()
		where x.missionId == refId_
		orderby 1000 * x.sceneNumber + x.waveNumber
		select x).ToList<StoryWaveRef>();
		foreach (StoryWaveRef current in list)
		{
			// Each new scene adds one list, so scene numbers are expected to start at 1 and rise
			// without gaps.
			if (this.storeWaves.Count <= current.sceneNumber - 1)
			{
				this.storeWaves.Add(new List<StoryWaveRef>());
			}
			this.storeWaves[current.sceneNumber - 1].Add(current);
		}
	}
}

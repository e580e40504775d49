using System.Collections.Generic;

/// <summary>
/// Logic of the dungeon keeper event: missions that unlock day by day.
/// </summary>
public class DungeonKeeperEventSpecific : GameEventSpecific
{
	/// <summary>
	/// A mission of the event, whether it is open yet and the event day it opens on.
	/// </summary>
	public class MissionInfo
	{
		public Mission mission;
		public bool isUnlocked;
		public int unlockEventDayIndex;
	}

	public DungeonKeeperEventSpecific(GameEventManager mgr, string specificId) : base(mgr, specificId)
	{
	}

	public List<MissionInfo> GetAllMissions()
	{
		throw new System.NotImplementedException();
	}

	public override void HandleDayChange()
	{
		throw new System.NotImplementedException();
	}

	public override void ForceShutdown()
	{
		throw new System.NotImplementedException();
	}
}

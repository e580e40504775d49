using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logic of the dungeon keeper event: missions that unlock day by day. Its settings (specificId)
/// are a mission block: the missions of each item tier, and for the n-th mission the event day
/// (unlockDays[n], 0 the first day) from which it is open.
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

	private MissionBlockRef _specificRef;

	public DungeonKeeperEventSpecific(GameEventManager mgr, string specificId) : base(mgr, specificId)
	{
		_specificRef = Reference.Get<MissionBlockRef>(_specificId);
	}

	/// <summary>
	/// The missions of the played tier in their order; each is open from its unlock day to the
	/// end of the event. A mission id the mission manager doesn't know is left out.
	/// </summary>
	public List<MissionInfo> GetAllMissions()
	{
		var missions = new List<MissionInfo>();
		var mgr = _mgr.app.coreCtx.missionManager;
		List<string> missionIds = _specificRef.tierMissions[playingTierIndex];
		int eventDay = _mgr.currentEventDay;

		for (int i = 0; i < missionIds.Count; i++)
		{
			Mission mission = mgr.GetMissionById(missionIds[i]);
			if (mission == null)
			{
				continue;
			}

			// A mission without its own unlock day is open from the first day.
			int unlockDay = i < _specificRef.unlockDays.Length ? _specificRef.unlockDays[i] : 0;
			missions.Add(new MissionInfo
			{
				mission = mission,
				unlockEventDayIndex = unlockDay,
				isUnlocked = unlockDay <= eventDay
			});
		}
		return missions;
	}

	/// <summary>
	/// A new event day opens the missions of that day; the tier follows the player's items again.
	/// </summary>
	public override void HandleDayChange()
	{
		if (isStarted)
		{
			tierStartedWith = Mathf.Clamp(_mgr.app.uiCtx.itemUnlockedLevel, 1, 6);
			lastPlayedEventDay = _mgr.currentEventDay;

			_mgr.app.Save(SaveManager.SaveType.Core
			              | SaveManager.SaveType.Missions
			              | SaveManager.SaveType.Timers);
		}
	}

	/// <summary>
	/// The event ended while the app was not running: its points and the progress of its
	/// missions (every tier's) are cleared.
	/// </summary>
	public override void ForceShutdown()
	{
		_mgr.app.coreCtx.player.ResetEventPoints(GameEventType.DUNGEON_KEEPER, _mgr.app);

		var mgr = _mgr.app.coreCtx.missionManager;
		foreach (List<string> missionIds in _specificRef.tierMissions)
		{
			if (missionIds == null)
			{
				continue;
			}
			foreach (string missionId in missionIds)
			{
				Mission mission = mgr.GetMissionById(missionId);
				if (mission == null)
				{
					continue;
				}
				mission.ResetCompletion();
				mission.ResetTimer();
			}
		}

		_mgr.app.saveFlags.Set(SaveManager.SaveType.Core
		                       | SaveManager.SaveType.Missions
		                       | SaveManager.SaveType.Timers);
	}
}

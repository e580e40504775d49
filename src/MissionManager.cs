using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.Plugins.ApplicationData;
using static GameNotifications;


/// <summary>
/// Owns every mission built from the reference list, the lookups by mission id and battle id, and
/// the subset that is currently playable.
/// </summary>
public class MissionManager
{
    public static string PortalTimerId = "Portal";
    [System.Xml.Serialization.XmlType("MissionManager.SaveData")]
    public class SaveData
    {
        public List<Mission.SaveData> Missions = new List<Mission.SaveData>();
    }
	private const string _missionMarkerPrefabName		= "Entities/Map/Items/Map_arrow";
	private const string _easiestMissionPrefabName		= "Entities/Map/Items/Map_arrow_easiest";
	
    /// <summary>
    /// Recursion depth of UnlockSingleMission, so that only the outermost call refreshes active
    /// missions and sets save flags.
    /// </summary>
    private int _unlockDepth = 0;
    private Transform _missionMarker = null;
	private Transform _easiestMarker = null;

    private List<Mission> _missionList = new List<Mission>();
    private Dictionary<string, Mission> _missionDict = new Dictionary<string, Mission>();
    private Dictionary<string, Mission> _battleIdToMissionDict = new Dictionary<string, Mission>();
    private List<Mission> _activeMissions = new List<Mission>();
	
	private Zenmetor.RuntimeDataProtection.Encrypted<int>	_starsCollected = 0;			//stars collected by current player
	private int											_totalStarsPresent = 0;			//total stars in agreement to current missions config version

    //runtime fields
	private MapContext _mapCtx = null;
    public MapContext mapCtx
    {
        get { return _mapCtx; }
    }

	private Mission _easiestMission;			// missions having not "User_skip_only" battles in History, least difficultyRating and allowed to start to play (can not be skipped now)
	private Mission _hardestMissionCompleted;	// was used in a long time ago by code related to skip ability

    public IList<Mission> allMissions
    {
		// Returns a fresh read-only copy on each call, so callers cannot change the dictionary
		// through it.
		get { return _missionDict.Values.ToList().AsReadOnly(); }
	}
	public int starsCollected { get { return _starsCollected; } }
	public int totalStarsPresent { get { return _totalStarsPresent; } }

	public Mission hardestCompletedMission
	{
		get { return _hardestMissionCompleted; }
		private set { TrySetHardestMission(value); }
	}

    /// <summary>
    /// Fills the mission list and lookup dictionaries using the mission references
    /// </summary>
	public void Init(MapContext mapCtx)
    {
		// The list and both totals restart empty so that calling Init again does not add the
		// missions and their config stars a second time.
		_missionList.Clear();
		_starsCollected = 0;
		_totalStarsPresent = 0;
		
        _mapCtx = mapCtx;

        // load all mission references
        List<MissionRef> referenceList = Reference.GetList<MissionRef>();

        foreach (MissionRef mRef in referenceList)
        {
			Mission mission = null;
			// The category picks the Mission subclass; every other category gets a plain Mission.
			if (mRef.category == MissionCategory.DAILY)
				mission = new DailyMission(mRef, this);
			else if (mRef.category == MissionCategory.HHEVENT)
				mission = new HeadHunterEventMission(mRef, this);
			else
				mission = new Mission(mRef, this);
				
            // A repeated mission id overwrites the dictionary entry but still appends to the list,
            // so the list can hold more entries than the dictionary.
            _missionDict[mRef.id] = mission;
            _missionList.Add(mission);
	// A battle id that appears in several missions maps to the last mission that lists it.
	foreach (string battleId in mRef.battleIds)
                _battleIdToMissionDict[battleId] = mission;
			
			// add description about mission stars possibility
			_totalStarsPresent += mission.totalStars;
        }
    }

    /// <summary>
    /// Initializes missions using saved state.
    /// </summary>
    public bool ApplySavedData(SaveData data)
    {
		// clear all collected stars and restore them from saved data
		_starsCollected = 0;
		// Saved entries whose id is no longer in the config are skipped, and missions with no
		// saved entry keep their state from Init.
		foreach (Mission.SaveData saved in data.Missions)
		{
			Mission serializable = null;
			if (!_missionDict.TryGetValue(saved.Id, out serializable))
				continue;
			
			serializable.Deserialize(saved);
			// Hooks the cooldown callback again for each restored mission, so timers restored from
			// the save still reach HandleMissionTimer.
			_mapCtx.app.globalTimers.AddTimerCallback(serializable.timerId, HandleMissionTimer);
			if(serializable.isCompleted) TrySetHardestMission(serializable);
		}

        // Recounts stars and rebuilds the active list and the easiest mission from the restored
        // state.
        UpdateActiveMissions();
        return true;
    }

    /// <summary>
    /// Retrieves saving data based on the current state.
    /// </summary>
    public void GetSavingData(out SaveData data)
    {
        data = new SaveData();
        foreach (Mission mission in _missionList)
            data.Missions.Add(mission.Serialize());
    }

    /// <summary>
    /// Returns current mission for the given city.
    /// </summary>
    public Mission GetCityMission(MapCity city)
    {
        return _activeMissions.Find(x => x.targetEntityId == city.id);
    }

    /// <summary>
    /// Returns list of active missions from the given city.
    /// </summary>
    public int GetActiveMissionsForCityId(string cityId, List<Mission> missionList)
    {
        missionList.Clear();
        // Clears the caller's list and refills it, so the same buffer can be reused; the count of
        // the refilled list is returned.
        missionList.AddCollection(_activeMissions.FindAll(x => x.reference.sourceEntityId == cityId));
        return missionList.Count;
    }

    /// <summary>
    /// Returns list of active missions from the given city.
    /// </summary>
    public int GetActiveMissionsForCity(MapCity city, List<Mission> missionList)
    {
        return GetActiveMissionsForCityId(city.id, missionList);
    }

    /// <summary>
    /// Returns story mission for the given city.
    /// </summary>
	/// the search list is the "_activeMissions" (but should be initially cleared and always actual)
    public Mission GetStoryMissionForCity (string cityId)
    {
        // Looks in the active missions first, then falls back to any uncompleted story mission
        // from this city, even one that is locked.
        Mission sMission = _activeMissions.Find(x => x.reference.sourceEntityId == cityId && x.isStory);

        if(sMission == null)
        {
            var sMission2nd = _missionDict.FirstOrDefault(x => x.Value.isStory && x.Value.sourceEntityId == cityId && !x.Value.isCompleted);
            if(sMission2nd.Value != null)
            {
                sMission = sMission2nd.Value;
            }
        }

        return sMission;
    }

    /// <summary>
    /// Returns mission that is population this city 
    /// </summary>
	/// the search list is the "_activeMissions" (but should be initially cleared and always actual)
    public Mission GetMarkedMission()
    {
        return _activeMissions.Find(x => x.isCityMission && !x.isCompleted);
    }

	/// <summary>
	/// Returns mission that should be played by hero to earn xp for level up (i.e. easiest mission)
	/// </summary>
	public Mission GetEasiestMission() { return _easiestMission; }
	private void UpdateEasiestMission()
	{
		// build a list from all actual missions having not "User_skip_only" battles in History, least difficultyRating and allowed to start to play (can not be skipped now)
		List<Mission> list = new List<Mission>(); list.AddCollection(_activeMissions);
		// Drops null entries, completed hero-bound or city missions, missions already done at
		// VeryHard or at their last battle, missions that cannot be played now, and missions with
		// a zero rating.
		list.RemoveAll((x) => { return (null == x) || (!string.IsNullOrEmpty(x.requiredHeroId_) && x.isCompleted)
										|| (x.isCityMission && x.isCompleted)
										|| (x.completedDifficulty == MissionDifficulty.VeryHard || (int)x.completedDifficulty+1 == x.battlesCount || false == CanPlayMission(x)) 
										|| x.difficultyRating == 0.0f; } );	// exclude missions requires certain hero and not done yet, story mission(that cannot be started by long-press on map), mission that has played through "VeryHard" battle difficulty, mission that cannot be played yet (for example, Arena is not ready to start), mission without difficulty rating value)

		// select mission with min difficultyRating (which will be really the easiest for the player), that should be played first until hero level up
		if (list.Count <= 1) { _easiestMission = list.Count == 1 ? list[0] : null; return; }
		// Ascending by difficultyRating, so index 0 holds the lowest rating; ties keep no defined
		// order.
		list.Sort((x, y) => { if (x.difficultyRating == y.difficultyRating) return 0; else return x.difficultyRating > y.difficultyRating ? 1 : -1; });
		_easiestMission = list[0];
	}

    /// <summary>
    /// Returns story mission for the given city.
    /// </summary>
    public Mission GetStoryMissionForCity(MapCity city)
    {
        return GetStoryMissionForCity(city.id);
    }

    /// <summary>
    /// Returns mission for the given id.
    /// </summary>
    public Mission GetMissionById(string missionId)
    {
        Mission mission = null;
        _missionDict.TryGetValue(missionId, out mission);
        return mission;
    }

    /// <summary>
    /// Returns mission for the given battle id.
    /// </summary>
    public Mission FindMissionByBattleId(string battleId)
    {
        Mission mission = null;
        _battleIdToMissionDict.TryGetValue(battleId, out mission);
        return mission;
    }

    /// <summary>
    /// Returns last completed city mission.
    /// </summary>
    public Mission FindLastCompletedCityMission()
    {
       return _missionList.FindLast(x => x.isCityMission && x.isCompleted);
    }

    public Mission GetMissionForMapEntity(MapEntity entity)
    {
        return _missionList.Find(x => x.targetEntityId == entity.id);
    }

    public Mission GetActiveMissionForMapEntity(MapEntity entity)
    {
        return _activeMissions.Find(x => x.targetEntityId == entity.id);
    }

	public Mission GetMissionByTimerId(string timerId)
	{
        // It seems that current scheme doesn't work properly in some cases. 
        // That is Battle's missionCoolDown time is 180 hours (7.5 days). But after 7 days of alternately playing Quick Battle then Result Misson, 
        // timerId and missionId became nonidentical. mission.id = "Mission39", timerId = "111_97"
        // so this code hasn't been removed, else there will be a NRE inside MissionManager.GetMissionByTimerId

		string missionId = timerId.Length > 8 ? timerId.Remove(0, 8) : timerId;
		Mission bossMission = GetMissionById(missionId);
		
		if (bossMission == null)
		{
			// When the stripped id does not match, falls back to a linear search over the timerId
			// of each mission.
			foreach (Mission mission in _missionList)
			{
				if (mission.timerId == timerId)
				{
					bossMission = mission;
					break;					
				}
			}
		}
        return bossMission;
	}
	
    private void DestroyMissionMapObjects(Mission mission)
    {
        if (mission == null || !mission.isRandom)
        {
            return;
        }
    }

    /// <summary>
    /// Handles completion of encounter. Finishes processing only exclusive missions.
    /// </summary>
    public void OnEncounterFinished (DungeonOutput result)
    {
        Mission mission = FindMissionByBattleId(result.battleVisited.battleId);
        // Battles that belong to no mission are ignored.
        if (mission == null)
            return;

        mission.HandleBattleResult(result.battleVisited.battleRef, result.battleResult);

        // Trigger sharing screenshot
        if (mission.isCompleted)
        {
            mapCtx.app.socialHandler.ReportCompleteMission(mission.id, reportToSocialManager: false);
        }
    }

    /// <summary>
    /// Handles mission completed with the next encounter (or the last completed if no encounter left) and the last difficulty completed.
    /// </summary>
	public void HandleMissionCompleted(Mission mission, MissionDifficulty difficulty)
	{
        #region Fix:attempt to remove random mission island if it was completed through missionRef.requires
		if (mission.isRandom)
		{
			// Destroy island node.
			DestroyMissionMapObjects(mission);
		}
        #endregion

        // The blocker is unblocked only when blockerId is not the empty string; a null blockerId
        // would also pass this check.
        if (mission.reference.blockerId != String.Empty)
        {
            mapCtx.UnblockBlocker(mission.reference.blockerId);
        }
        // The timer is registered before the refresh, so CanPlayMission already sees the new
        // cooldown when the easiest mission is chosen.
        TrySetHardestMission(mission);
        AddMissionTimer(mission, difficulty, false);

        // Update active missions.
		UpdateActiveMissions();

        // Saving app
        mapCtx.app.saveFlags.Set(SaveManager.SaveType.All);
    }

    /// <summary>
    /// Handles replay of mission complete
    /// </summary>
	public void HandleReplayCompleted(Mission mission, MissionDifficulty difficulty)
	{
		// Island destroyed earlier
		if (mission.isRandom)
		{
			DestroyMissionMapObjects(mission);
		}

		AddMissionTimer(mission, difficulty, true);
		
        // Update active missions
		UpdateActiveMissions();

        // Saving app
        mapCtx.app.saveFlags.Set(SaveManager.SaveType.All);
    }

    /// <summary>
    /// Handles completion of daily mission
    /// </summary>
    /// <param name="dailyMission">Daily mission completed</param>
    /// <param name="battleIndex">Battle index for invokation</param>
    public void HandleDailyMissionCompleted(Mission dailyMission, int battleIndex)
    {
        // Here the battle index is passed straight through, with no mapping from a difficulty.
        AddMissionTimer(dailyMission, battleIndex);

        // Saving app
        mapCtx.app.saveFlags.Set(SaveManager.SaveType.All);
    }

    private void AddMissionTimer(Mission mission, MissionDifficulty lastDifficulty, bool bReplay)
    {
        AddMissionTimer(mission, mission.GetBattleIndex(lastDifficulty, bReplay));
    }

    private void AddMissionTimer(Mission mission, int battleIndex)
    {
        BattleRef battle = mission.Battles(battleIndex);
        if (battle == null)
        {
            return;
        }

        // The cooldown is in minutes in config, and the timer takes seconds; for example 1.5
        // minutes becomes 90 seconds.
        mapCtx.app.globalTimers.RegisterTimerDurationFromNow(mission.timerId, Mathf.RoundToInt(battle.missionCooldownTime * 60.0f));
        mapCtx.app.globalTimers.AddTimerCallback (mission.timerId, HandleMissionTimer);
    }

    public void HandleMissionTimer(string timerId)
    {
        Mission mission = GetMissionByTimerId(timerId);
        if(null == mission) return;

        // The finished timer is removed before the refresh, so CanPlayMission then sees NotPresent
        // and treats the cooldown as over.
        mapCtx.app.globalTimers.UnregisterTimer(timerId);

        if (_mapCtx.started)
        {
            _mapCtx.HandleMissionCooldown(mission);
        }

		// The previous easiest mission is kept so the map can move its highlight from the old
		// mission to the new one.
		Mission easiestForOld = _easiestMission;
        UpdateActiveMissions();
		_mapCtx.UpdateEasiestMissionVisual(easiestForOld, _easiestMission);
    }

    /// <summary>
    /// Updates active missions list.
    /// </summary>
    public void UpdateActiveMissions()
    {
        _activeMissions.Clear();
		// Stars are recounted from every mission, including missions that are not active.
		_starsCollected = 0;
        foreach (Mission mission in _missionList)
        {
            if (IsMissionAvailable(mission))
            {
                _activeMissions.Add(mission);
            }
			_starsCollected += mission.stars;
        }
		
		UpdateEasiestMission();
    }

    /// <summary>
    /// Determines whether a mission can be played now. 
    /// </summary>
    public bool CanPlayMission(Mission mission)
    {
        // Returns false until the app and the map context exist.
        if (mapCtx == null || mapCtx.app == null || !App.IsInitialized())
        {
            return false;
        }

        bool timerFinished = false;
        string trackingTimerId = mission.timerId;
        // A mine mission is gated by the mine's overtake timer instead of its own timer.
        if (mission.isMineMission)
        {
            MapMine mine = mapCtx.entities.Get<MapMine>(mission.targetEntityId);
            if (mine != null)
            {
                trackingTimerId = mine.GetOvertakeTimerId();
            }
        }
        TimerState timerState = mapCtx.app.globalTimers.CheckTimer(trackingTimerId, out timerFinished);
        // Playable when the timer is present and has finished, or when no timer exists at all.
        bool timerEnded = (timerState == TimerState.Finished && timerFinished) || (timerState == TimerState.NotPresent);

        return IsMissionAvailable(mission) && timerEnded;
    }

    /// <summary>
    /// Determines whether a mission is available to play.
    /// </summary>
    public bool IsMissionAvailable(Mission mission)
    {
		// check just has been unlocked
		if (mission.isForEvent)
			return false;
		
        // check already completed missions
        bool bAvailable = true;
        foreach (string prevMission in mission.reference.requires)
        {
			if (string.IsNullOrEmpty(prevMission))
				continue;
			
			// Every non-empty id in requires must name a known mission; an unknown id makes this
			// line throw.
			if (!GetMissionById(prevMission).isCompleted)
            {
                bAvailable = false;
                break;
            }
        }

        if (!bAvailable)
        {
            return false;
        }

        int dependencies = 0;

        // check node is completed
        foreach (string nodeName in mission.reference.dependsOn)
        {
			if (string.IsNullOrEmpty(nodeName))
				continue;

			Mission node = GetMissionById(nodeName);

			// satisfy when node is missing (for debug without full config)
			if (null == node || node.isCompleted)
                dependencies++;
        }

        // check that enough node count is satisfied
        if (dependencies < mission.reference.minDependencies)
        {
            return false;                
        }
        
        return true;
    }

    /// <summary>
    /// Checks if this city has missions or story missions to display.
    /// </summary>
    public bool DoesCityHasMissions(MapCity city)
    {
        foreach (Mission mission in _activeMissions)
        {
			if (mission.sourceEntityId == city.id && !mission.isCityMission)
                return true;
        }
        
        return GetCityMission(city) != null;
    }

    public Vector3 GetMarkerPosition ()
    {
        return (_missionMarker == null) ? Vector3.zero : _missionMarker.position;
    }

    public void OnMapShown ()
    {
        UpdateMissionMarkers();
    }

	public void UnlockAllMissions()
	{
		foreach (Mission mission in _missionList)
		{
			mission.completedDifficulty = MissionDifficulty.Easy;
			mission.starsUnlockedManually = true;
		}
		
		UpdateActiveMissions();
        mapCtx.app.saveFlags.Set(SaveManager.SaveType.Map | SaveManager.SaveType.Missions);
	}

	public void UnlockSingleMission(string id)
	{
		Mission mission = null;
		if (_missionDict.TryGetValue(id, out mission))
			UnlockSingleMission(mission);
	}

	public void UnlockSingleMission(Mission mission)
	{
		// The counter goes up before the null check, so a null mission leaves it raised by one.
		++_unlockDepth;
		if (null == mission)
			return;

        if (!mission.IsAvailable())
        {
			foreach (string prevMission in mission.reference.requires)
				UnlockSingleMission(prevMission);

            if (mission.reference.minDependencies > 0)
		for (int i = 0; i < mission.reference.minDependencies; ++i)
			UnlockSingleMission(mission.reference.dependsOn[i]);
        }
			
		mission.completedDifficulty = MissionDifficulty.Easy;
		mission.starsUnlockedManually = true;

		if (1 == _unlockDepth)
		{
			UpdateActiveMissions();
            mapCtx.app.saveFlags.Set(SaveManager.SaveType.Map | SaveManager.SaveType.Missions);
		}
		--_unlockDepth;
    }

    public void UpdateMissionMarkers () {
		
		// Destroys the marker while the map is not running, through the setter of
		// _missionMarkerObject.
		if (null == _mapCtx || false == _mapCtx.started)
		{
		    _missionMarkerObject = null;
		    return;
		}

		Mission markedMission = GetMarkedMission();
		if (markedMission != null)
		{
			string cityId = (markedMission.isCityMission) ? markedMission.targetEntityId : markedMission.sourceEntityId;
			MapEntity city = _mapCtx.entities.Get<MapCity>(cityId);
			if (city == null || city.childToken == null)
			{
				_missionMarkerObject = null;
				return;
			}

			Vector3 pos = city.childToken.position;

            // The getter creates the marker from its prefab on first use.
            _missionMarkerObject.position = pos;
        }
    }

    public void AddMissionSystemLocalNotifications (List<LocalNotification> notifications)
    {
        foreach (Mission mission in _missionList)
        {
            bool timerFinished;
            bool timerPresent = mapCtx.app.globalTimers.CheckTimer(mission.timerId, out timerFinished) != TimerState.NotPresent;

            // A notification is added only for timers that are present and not yet finished.
            if (timerPresent && !timerFinished)
            {
                TimeSpan missionTime = mapCtx.app.globalTimers.TimeLeft(mission.timerId);

                if (missionTime == TimeSpan.MinValue)
                    continue;

                LocalNotification mNotify = new LocalNotification(missionTime, Zenmetor.Localization.Strings.GetString("IDS_MISSION_NOTIFICATION"), LocalNotificationType.MISSION);
                notifications.Add(mNotify);
            }
        }
    }

    public bool HasUncompletedStoryMission(MapEntity mapEntity)
    {
        return _missionList.Find(x => x!=null && x.isStory && !x.isCompleted && x.targetEntityId == mapEntity.id) != null;
    }

	private void TrySetHardestMission(Mission newHardest)
	{
        // Keeps the mission with the highest completedDifficultyRating; with equal ratings the
        // earlier mission stays.
        if ((_hardestMissionCompleted == null) || (newHardest.completedDifficultyRating > _hardestMissionCompleted.completedDifficultyRating))
		{
            _hardestMissionCompleted = newHardest;
        }
    }
	
	// internal logic wrapper
	private Transform _missionMarkerObject
	{
	    get
	    {
		if (_missionMarker == null)
		    _missionMarker = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(_missionMarkerPrefabName))).transform;
		return _missionMarker;
	    }
	    set
	    {
		// Assigning a value destroys the current marker object first, so assigning null removes
		// the marker from the scene.
		if (_missionMarker != null)
		{
		    GameObject.Destroy(_missionMarker.gameObject);
		    _missionMarker = null;
		}
		_missionMarker = value;
	    }
	}
	
	/// <summary>
	/// this is a temporary disposable marker, indicating the easiest mission requiring to be completed to hero levelup
	/// </summary>
	private Transform _easiestMissionMarker
	{
		get
		{
			if (_easiestMarker == null)
				_easiestMarker = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(_easiestMissionPrefabName))).transform;
			return _easiestMarker;
		}
		set
		{
			if (_easiestMarker != null)
			{
				GameObject.Destroy(_easiestMarker.gameObject);
				_easiestMarker = null;
			}
			_easiestMarker = value;
		}
	}
}

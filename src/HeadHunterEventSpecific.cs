/*
 * Runs the head hunter event's missions. Each block reference lists the event days it unlocks on
 * and one mission id list per tier, and UpdateMissions rebuilds the visible blocks for the current
 * event day and the playing tier. RevertMissions resets completion and timers of every mission the
 * event references at start, at end and on forced shutdown. On a day change while started,
 * postponed rewards are cleared, the tier is refixed, blocks are rebuilt and the game saves;
 * setting subTierDifficulty or deserializing also rebuilds the blocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

using Com.Zenmetor.Minigames;

public class HeadHunterEventSpecific : GameEventSpecific 
{
    public static string TimerId = "HHTimer";
    public class MissionBlock
    {
        public bool isAvailable;
        public List<Mission> missions = new List<Mission>();
    }

    int _subtierDifficulty = 0; //subtier eg. silver bronze
    HeadHunterEventRef _specificRef;
    List<MissionBlock> _missionBlocks = new List<MissionBlock>();

    public HeadHunterEventSpecific (GameEventManager mgr, string specificId) : base (mgr, specificId)
    {
        _specificRef = Reference.Get<HeadHunterEventRef>(_specificId);
    }

    public override int subTierDifficulty {
        get { return _subtierDifficulty; }
        set
        {
            // Changing the sub-tier rebuilds the blocks at once.
            _subtierDifficulty = value;
            UpdateMissions();
        }
    }

    public List<MissionBlock> GetBlocks ()
    {
        return _missionBlocks;
    }

    public override void Init()
    {
        base.Init();
    }

    public override void ForceShutdown()
    {
        // Forced shutdown of a superseded event clears its points and postponed rewards before
        // resetting missions.
        _mgr.app.coreCtx.player.ResetEventPoints(GameEventType.HEADHUNTER, _mgr.app);
    
        _mgr.app.coreCtx.player.ClearPostponedRewards();

        RevertMissions();
    }

    public override void StartEventLogic()
    {
        base.StartEventLogic();
        // Missions are reset before the blocks are rebuilt, so the event begins without completion
        // or timers carried over.
        RevertMissions ();
        UpdateMissions ();
    }

    public override void EndEventLogic()
    {
        base.EndEventLogic();
        RevertMissions();
    }

    public override void HandleDayChange()
    {
        if (isStarted)
        {
            _mgr.app.coreCtx.player.ClearPostponedRewards();

            // The tier is refixed from the unlocked level, clamped to the range 1 to 6: level 9
            // gives 6, and level 0 gives 1.
            tierStartedWith = Mathf.Clamp(_mgr.app.uiCtx.itemUnlockedLevel, 1, 6);
            
            UpdateMissions();

            // Saves immediately, rather than only setting flags, covering core, mission and timer
            // data.
            _mgr.app.Save(SaveManager.SaveType.Core
                          | SaveManager.SaveType.Missions 
                          | SaveManager.SaveType.Timers);
        }
    }

    void RevertMissions ()
    {
        var mgr = _mgr.app.coreCtx.missionManager;

        // The capacity is only an estimate taken from the first block's first tier, and AddRange
        // grows the list as needed. Indexing [0] requires at least one block with at least one
        // tier.
        var missionList = new List<string>(_specificRef.missionBlockRefs.Count * _specificRef.missionBlockRefs[0].tierMissions.Count * _specificRef.missionBlockRefs[0].tierMissions[0].Count);

        for(var i = 0; i < _specificRef.missionBlockRefs.Count; ++i)
        {
            var block = _specificRef.missionBlockRefs[i];
            
            for(var j = 0; j < block.tierMissions.Count; ++j)
            {
                missionList.AddRange(block.tierMissions[j]);
            }
        }

        foreach(var missId in missionList)
        {
            var currentMission = mgr.GetMissionById(missId);
            
            // Ids with no mission in the manager are skipped.
            if (currentMission == null)
            {
                continue;
            }
            
            currentMission.ResetCompletion();
            currentMission.ResetTimer();
        }

        _mgr.app.saveFlags.Set(SaveManager.SaveType.Core
                               | SaveManager.SaveType.Missions 
                               | SaveManager.SaveType.Timers);
    }

    bool IsBlockAvailable (MissionBlockRef blockRef, int inDay)
    {
        // Exact match against the unlock days, so a block is shown only on listed days, counted
        // from 0 on the event's start day.
        for (int i = 0; i < blockRef.unlockDays.Length; ++i)
        {
            if (blockRef.unlockDays[i] == inDay)
            {
                return true;
            }
        }
        
        return false;
    }

    List<Mission> LoadMissions (List<string> missionIds)
    {
        var mgr = _mgr.app.coreCtx.missionManager;
        var missions = new List<Mission>(missionIds.Count);
        // One entry per id, in the reference order.
        for(var i = 0; i < missionIds.Count; ++i)
        {
            var mission = mgr.GetMissionById(missionIds[i]);
            missions.Add(mission);
        }
        return missions;

    }
    
    void UpdateMissions ()
    {
        _missionBlocks.Clear();

        var currEventDay = _mgr.currentEventDay;

        for(var i = 0; i < _specificRef.missionBlockRefs.Count; ++i)
        {
            var isAvailable = IsBlockAvailable(_specificRef.missionBlockRefs[i], currEventDay);
            
            if (!isAvailable)
            {
                continue;
            }
            
            // Only the list for the playing tier is used; blocks whose list is missing or empty
            // are left out.
            List<string> missionIds = _specificRef.missionBlockRefs[i].tierMissions[playingTierIndex];
            
            if (missionIds == null || missionIds.Count == 0)
            {
                continue;
            }

            MissionBlock block = new MissionBlock();
            block.missions = LoadMissions(missionIds);
            block.isAvailable = true;
            
            _missionBlocks.Add(block);
        }
    }

    protected override void OnDeserialized ()
    {
        base.OnDeserialized ();

        if (isStarted)
        {
            // If the saved play day differs from today's event day, day-change handling runs
            // first, so rewards and tier are refreshed before the final rebuild.
            if (lastPlayedEventDay != _mgr.currentEventDay)
            {
                HandleDayChange();
            }

            UpdateMissions();
        }
    }
}

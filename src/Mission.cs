/*
 * Wraps a MissionRef with the mission's runtime state, mainly the highest difficulty completed.
 * The battle list is indexed by difficulty: the first four slots are first-time battles, and
 * replay battles follow at an offset of 4. HandleBattleResult maps a won battle back to its
 * difficulty and reports it to the MissionManager. Relative difficulty compares battle ratings
 * with the manager's hardest completed mission. DailyMission uses the portal timer, never records
 * completion and reports the raw battle index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Mission
{
    public struct SaveData
    {
        public string Id;
        public bool StarsUnlockedManually;
        public MissionDifficulty MaxDifficultyCompleted;
    }

    protected MissionRef _ref;
    protected List<BattleRef> _battleRefs;
    /// <summary>
    /// Set only when exactly one target id exists. Otherwise it is empty, and targetEntityId falls
    /// back to _targetEntityId, which UpdateTargetEntity picks at random.
    /// </summary>
    protected string _singleEntityId;
    protected string _targetEntityId;
    protected string _timerId;
    protected MissionManager _mgr;
    protected bool _starsUnlockedManually = false;
    /// <summary>
    /// Uncompleted is the floor: isCompleted tests for anything above it, and the property setter
    /// only ever raises the value.
    /// </summary>
    protected MissionDifficulty _maxCompletedDifficulty = MissionDifficulty.Uncompleted;

    public Mission(MissionRef reference, MissionManager mgr)
    {
        _mgr = mgr;
        _ref = reference;

        // Order matters, because a battle's position is its difficulty index, with replays at +4.
        _battleRefs = new List<BattleRef>(_ref.battleIds.Count);
        for (int i = 0; i < _ref.battleIds.Count; i++)
        {
            _battleRefs.Add( Reference.Get<BattleRef>(_ref.battleIds[i]) );
        }

        _singleEntityId = (_ref.targetEntityIds.Count == 1) ? _ref.targetEntityIds[0] : string.Empty;

        _timerId = "mission_" + _ref.id;
    }

    public string id
    {
        get { return reference.id; }
    }

    public MissionRef reference
    {
        get { return _ref; }
    }

    public virtual MissionDifficulty completedDifficulty
    {
        get { return _maxCompletedDifficulty; }
        // Raise-only: a value not greater than the stored one is ignored, so a weaker win cannot
        // erase a harder one.
        set { if (value > _maxCompletedDifficulty) { _maxCompletedDifficulty = value; } }
    }

    public float difficultyRating
    {
        get
        {
            // Rating of the battle one step above the best completed, clamped to the last battle;
            // with six battles and a completed index of 1 it reads index 2.
            var completedIndex = Mathf.Min(_battleRefs.Count - 1, (int)_maxCompletedDifficulty + 1);
            return _battleRefs[completedIndex].difficultyRating;
        }
    }

    public float completedDifficultyRating
    {
        get
        {
            var completedIndex = Mathf.Min(_battleRefs.Count - 1, (int)_maxCompletedDifficulty);
            return _battleRefs[completedIndex].difficultyRating;
        }
    }

    public MissionDifficulty relativeDifficulty
    {
        get
        {
            if (_mgr == null || _mgr.hardestCompletedMission == null)
                return MissionDifficulty.Uncompleted;

            var bestDifficultyRating = _mgr.hardestCompletedMission.completedDifficultyRating;
            // Positive means this mission is easier than the best cleared. For a best of 5, a
            // rating of 4 gives Easy, 6 (−1) gives Normal, 8 (−3) gives Hard and 10 (−5) gives
            // VeryHard.
            var difference = bestDifficultyRating - difficultyRating;

            if (difference > 0f)
            {
                return MissionDifficulty.Easy;
            }

            if (difference <= 0f && difference >= -2f)
            {
                return MissionDifficulty.Normal;
            }

            if (difference < -2f && difference >= -4f)
            {
                return MissionDifficulty.Hard;
            }

            return MissionDifficulty.VeryHard;
        }
    }

    public virtual string timerId
    {
        get { return _timerId; }
    }

    public virtual int stars
    {
        get
        {
            // City and mine missions, and missions without battles, show no stars; otherwise the
            // count is the completed difficulty plus one.
            if (isCityMission || isMineMission || _ref.battleIds.Count == 0)
                return 0;

            return (int)(_maxCompletedDifficulty + 1);
        }
    }

    public virtual int totalStars
    {
        get
        {
            if (IsOfCategory(MissionCategory.NORMAL) || IsOfCategory(MissionCategory.STORY))
            {
                // Capped at 4, matching the four first-time difficulty slots.
                return Mathf.Min(_battleRefs.Count, 4);
            }

            return 0;
        }
    }

    public string targetEntityId
    {
        get { return string.IsNullOrEmpty(_singleEntityId) ? _targetEntityId : _singleEntityId; }
    }

    public string sourceEntityId
    {
        get { return _ref.sourceEntityId; }
    }

    public bool starsUnlockedManually
    {
        get { return _starsUnlockedManually; }
        set { _starsUnlockedManually = value; }
    }

    public int starsRequired
    {
        get { return _ref.requiredStars; }
    }

    public string requiredHeroId_
    {
        get { return _ref.requiredHeroId; }
        private set { }
    }

    /// <summary>
    /// A required hero is reported as required if the mission is completed or the player owns that
    /// hero; otherwise it is returned only as a preview.
    /// </summary>
    public void GetHeroInMission(CoreContext core, out string requiredHeroId, out string previewHeroId)
    {
        requiredHeroId = string.Empty;
        previewHeroId = string.Empty;

        if (!string.IsNullOrEmpty(_ref.requiredHeroId))
        {
            if (isCompleted)
            {
                requiredHeroId = _ref.requiredHeroId;
            }
            else
            {
                if (core.IsThereHeroById(_ref.requiredHeroId))
                {
                    requiredHeroId = _ref.requiredHeroId;
                }
                else
                {
                    previewHeroId = _ref.requiredHeroId;
                }
            }
        }
    }

    public float GetBattleDifficulty(int battleIndex)
    {
        if (battleIndex < 0 || battleIndex >= _battleRefs.Count)
            return 0f;

        return _battleRefs[battleIndex].difficultyRating;
    }

    public MissionDifficulty GetRelativeBattleDifficulty(int battleIndex)
    {
        if (battleIndex < 0 || battleIndex >= _battleRefs.Count || _mgr == null || _mgr.hardestCompletedMission == null)
            return MissionDifficulty.Uncompleted;

        var bestDifficultyRating = _mgr.hardestCompletedMission.completedDifficultyRating;
        var difference = bestDifficultyRating - GetBattleDifficulty(battleIndex);

        if (difference > 0f)
        {
            return MissionDifficulty.Easy;
        }

        if (difference <= 0f && difference >= -2f)
        {
            return MissionDifficulty.Normal;
        }

        if (difference < -2f && difference >= -4f)
        {
            return MissionDifficulty.Hard;
        }

        return MissionDifficulty.VeryHard;
    }

    public bool isCityMission
    {
        get { return _ref.category == MissionCategory.CITY; }
    }

    public bool isMineMission
    {
        get { return _ref.category == MissionCategory.MINE; }
    }

    public bool isRandom
    {
        get { return _ref.category == MissionCategory.RANDOM; }
    }

    public bool isStory
    {
        get { return _ref.category == MissionCategory.STORY; }
    }

    public bool isDaily
    {
        get { return _ref.category == MissionCategory.DAILY; }
    }

    public bool isForEvent
    {
        get { return _ref.category == MissionCategory.HHEVENT; }
    }

    public bool isCompleted
    {
        get { return _maxCompletedDifficulty > MissionDifficulty.Uncompleted; }
    }

    public bool isElite
    {
        get { return _ref.isElite; }
    }

    public int battlesCount
    {
        get { return _battleRefs.Count; }
    }

    public int GetBattleIndex(MissionDifficulty difficulty, bool isReplay)
    {
        // Replays sit four slots after the first-time battle of the same difficulty.
        return (int)difficulty + (isReplay ? 4 : 0);
    }

    public BattleRef Battles(MissionDifficulty difficulty, bool isReplay)
    {
        return _battleRefs[GetBattleIndex(difficulty, isReplay)];
    }

    public BattleRef Battles(int index)
    {
        if (index < 0 || index >= battlesCount)
            return null;

        return _battleRefs[index];
    }

    public string BattleId(MissionDifficulty difficulty, bool isReplay)
    {
        return Battles(difficulty, isReplay).id;
    }

    public BattleInfo GetEncounterInfo(MissionDifficulty difficulty, bool isReplay)
    {
        return new BattleInfo(BattleId(difficulty, isReplay));
    }

    public BattleInfo GetEncounterInfo(int battleIndex)
    {
        return new BattleInfo(Battles(battleIndex).id);
    }

    public bool IsAvailable()
    {
        return _mgr.IsMissionAvailable(this);
    }

    public bool IsOfCategory(MissionCategory category)
    {
        return _ref.category == category;
    }

    protected void UpdateTargetEntity()
    {
        // Picks a random target when several are listed; an empty list gives an empty id.
        _targetEntityId = (_ref.targetEntityIds.Count > 0) ? _ref.targetEntityIds[UnityEngine.Random.Range(0, _ref.targetEntityIds.Count)] : string.Empty;
    }

    public SaveData Serialize()
    {
        return new SaveData { Id = _ref.id, MaxDifficultyCompleted = _maxCompletedDifficulty, StarsUnlockedManually = _starsUnlockedManually };
    }

    public void Deserialize(SaveData data)
    {
        // Save data for a different mission id is ignored and leaves state untouched.
        if (data.Id != _ref.id)
        {
            return;
        }

        _maxCompletedDifficulty = data.MaxDifficultyCompleted;
        _starsUnlockedManually = data.StarsUnlockedManually;
    }

    public virtual void HandleBattleResult(BattleRef battle, BattleResult result)
    {
        if (result != BattleResult.Win)
            return;

        var diffficultyCompleted = _battleRefs.IndexOf(battle);

        if (diffficultyCompleted == -1)
            return;

        bool isReplay = false;
        // Indexes above 3 are replays: index 5 becomes difficulty 1 with isReplay set, and it goes
        // to HandleReplayCompleted without changing stored progress.
        if (diffficultyCompleted > 3)
        {
            diffficultyCompleted -= 4;
            isReplay = true;
        }

        var completedDifficulty = (MissionDifficulty)diffficultyCompleted;

        if (isReplay)
        {
            _mgr.HandleReplayCompleted(this, completedDifficulty);
        }
        else
        {
            if (_maxCompletedDifficulty < completedDifficulty)
                _maxCompletedDifficulty = completedDifficulty;
            _mgr.HandleMissionCompleted(this, completedDifficulty);
        }
    }

    public void ResetCompletion()
    {
        _maxCompletedDifficulty = MissionDifficulty.Uncompleted;
    }

    public void ResetTimer()
    {
        // Skips the call when the manager, its map context or the App is not ready.
        if (_mgr == null || _mgr.mapCtx == null || !App.IsInitialized())
            return;

        _mgr.mapCtx.app.globalTimers.UnregisterTimer(_timerId);
    }
}

/// <summary>
/// A daily mission always uses the shared portal timer, reports no stars or completed difficulty
/// through its overrides, and plays the battle chosen by activeBattle.
/// </summary>
public class DailyMission : Mission
{
    public DailyMission(MissionRef reference, MissionManager mgr) : base(reference, mgr)
    {
        _timerId = MissionManager.PortalTimerId;
    }

    public override MissionDifficulty completedDifficulty
    {
        get
        {
            return MissionDifficulty.Uncompleted;
        }
        // Writes are discarded, so the completedDifficulty property never records progress for a
        // daily mission.
        set { }
    }

    public int activeBattle {get; set;}

    public override int stars
    {
        get
        {
            return 0;
        }
    }

    public override string timerId
    {
        get
        {
            return MissionManager.PortalTimerId;
        }
    }

    public BattleInfo GetActiveEncounterInfo()
    {
        return GetEncounterInfo(activeBattle);
    }

    public override void HandleBattleResult(BattleRef battle, BattleResult result)
    {
        if (result != BattleResult.Win)
            return;

        var battleIndex = _battleRefs.IndexOf(battle);

        if (battleIndex == -1)
            return;

        // Passes the raw battle index with no replay offset split, unlike the base class.
        _mgr.HandleDailyMissionCompleted(this, battleIndex);
    }
}

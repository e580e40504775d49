using System;
using System.Collections.Generic;

/// <summary>
/// Analytics counters kept on the core; the per-village arrays and per-hero attempts are mirrored
/// into packed strings, and HandleDeserialization rebuilds the runtime forms from them.
/// </summary>
public class AnalyticsData : Entity
{
	[Serializable]
	[System.Xml.Serialization.XmlType("AnalyticsData.Configuration")]
	public class Configuration : EntityConfiguration
	{
	}
	public int totalDungeonAttempts;

	public int winAmountInRow;

	public int loseAmountInRow;
    public int daysCounter;

    private class HeroDungeonAttempStats
    {
        public int totalAttempts;
        public Dictionary<string, int> dungeonAttempts = new Dictionary<string, int>();
    }

	public DateTime lastDBSavedTime = DateTime.MinValue;

	public string changedHeroId = string.Empty;

	/// <summary>
	/// Twelve villages, indexed 0..11 internally while callers pass 1..12. Not serialized directly;
	/// perVillageWinsPacked carries it.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public int[] perVillageWins = new int[12];

	/// <summary>
	/// Comma-joined copy of perVillageWins, e.g. "3,0,1,0,0,0,0,0,0,0,0,0". Rewritten on every
	/// RegisterVillageBattleResult.
	/// </summary>
	public string perVillageWinsPacked = string.Empty;

	[System.Xml.Serialization.XmlIgnore]
	public int[] perVillageLoses = new int[12];

	public string perVillageLosesPacked = string.Empty;


    /// <summary>
    /// One entry per hero, "heroId/totalAttempts dictionary;battleId-&gt;count dictionary". This is
    /// the persisted form of heroDungeonAttempts.
    /// </summary>
    [UnityEngine.SerializeField]
    public List<string> heroDungeonAttemptsPacked;
    Dictionary<string, HeroDungeonAttempStats> heroDungeonAttempts = new Dictionary<string, HeroDungeonAttempStats>();

	public List<string> usedFeaturedItemsIDs = new List<string>();

	public string currentFeaturedItem = string.Empty;

	public bool isPayer;

	public List<AchievementGCData> achievements = new List<AchievementGCData>();

	private string _lastBattleId = string.Empty;

	private BattleRef _lastBattleRef;

	private MissionRef _lastMissionRef;

	/// <summary>
	/// True means "not looked up yet". False means a lookup already failed, so GetLastMissionRef
	/// stops searching until lastBattleId is set again.
	/// </summary>
	private bool _lastMissionRefValid = true;

	private bool _lastBattleRefValid = true;

    public AnalyticsData()
	{
	}

    /// <summary>
    /// villageIndex is 1-based. Values outside 1..12 are ignored, so nothing is counted or
    /// repacked. Results other than Win or Lose only trigger the repack.
    /// </summary>
    public void RegisterVillageBattleResult(int villageIndex, BattleResult result)
	{
		if (villageIndex <= 0 || villageIndex > 12)
		{
			return;
		}
		int index = villageIndex - 1;
		if (result == BattleResult.Win)
		{
			this.perVillageWins[index]++;
		}
		else if (result == BattleResult.Lose)
		{
            this.perVillageLoses[index]++;
		}
		// Both packed strings are rebuilt in full after every result so the serialized copy always
		// matches the arrays.
		this.perVillageWinsPacked = this.perVillageWins[0].ToString();
		for (int i = 1; i < this.perVillageWins.Length; i++)
		{
			this.perVillageWinsPacked = this.perVillageWinsPacked + "," + this.perVillageWins[i].ToString();
		}
		this.perVillageLosesPacked = this.perVillageLoses[0].ToString();
		for (int j = 1; j < this.perVillageLoses.Length; j++)
		{
			this.perVillageLosesPacked = this.perVillageLosesPacked + "," + this.perVillageLoses[j].ToString();
		}
	}

    public int GetVillageWins(int villageIndex)
	{
		if (villageIndex <= 0 || villageIndex > 12)
		{
			return -1;
		}
		int index = villageIndex - 1;
		return this.perVillageWins[index];
	}

	public int GetVillageLoses(int villageIndex)
	{
		if (villageIndex <= 0 || villageIndex > 12)
		{
			return -1;
		}
		int index = villageIndex - 1;
		return this.perVillageLoses[index];
	}
    /// <summary>
    /// A new hero or battle id starts at zero before the increment. The packed list is regenerated
    /// afterwards so saving needs no extra step.
    /// </summary>
    public void RegisterHeroDungeonAttempt(string heroId, string battleId)
    {
        if (!heroDungeonAttempts.ContainsKey(heroId))
        {
            heroDungeonAttempts.Add(heroId, new HeroDungeonAttempStats());
        }
        HeroDungeonAttempStats attempts = heroDungeonAttempts[heroId];
        attempts.totalAttempts++;
        if (!attempts.dungeonAttempts.ContainsKey(battleId))
        {
            attempts.dungeonAttempts.Add(battleId, 0);
        }
        attempts.dungeonAttempts[battleId]++;

        heroDungeonAttemptsPacked = GetHeroDungeonAttemptsPacked();
    }

    List<string> GetHeroDungeonAttemptsPacked()
    {
        var result = new List<string>();
        foreach (var heroDungeonAttempt in heroDungeonAttempts)
        {
            var heroAttempts = new Dictionary<string, string>()
            {
                { "heroId", heroDungeonAttempt.Key },
                { "totalAttempts", heroDungeonAttempt.Value.totalAttempts.ToString() }
            };
            // Splits on ';' during unpacking, so the packed dictionaries must not themselves
            // contain ';'.
            var heroAttemptsPacked = heroAttempts.PackDictionaryToString() + ";" + heroDungeonAttempt.Value.dungeonAttempts.PackDictionaryToString();
            result.Add(heroAttemptsPacked);
        }
        return result;
    }

    /// <summary>
    /// Replaces the whole dictionary. Each entry must have both ';' parts and the heroId and
    /// totalAttempts keys, or indexing and int.Parse throw. A repeated heroId makes Add throw.
    /// </summary>
    void SetHeroDungeonAttemptsPacked(List<string> data)
    {
        heroDungeonAttempts = new Dictionary<string, HeroDungeonAttempStats>();
        foreach (var heroDungeonAttemptParsed in data)
        {
            var split = heroDungeonAttemptParsed.Split(';');
            var heroAttempts = split[0].UnPackDictionaryFromString(str => str);
            var dungeonAttempts = split[1].UnPackDictionaryFromString(strInt => int.Parse(strInt));
            
            HeroDungeonAttempStats attempts = new HeroDungeonAttempStats
            {
                totalAttempts = int.Parse(heroAttempts["totalAttempts"]),
                dungeonAttempts = dungeonAttempts
            };
            heroDungeonAttempts.Add(heroAttempts["heroId"], attempts);
        }
    }

    public int GetTotalDungeonAttemptsForSpecifiedHero(string heroId)
    {
        if (heroDungeonAttempts.ContainsKey(heroId))
            return heroDungeonAttempts[heroId].totalAttempts;
        else return 0;
    }

    public int GetSpecifiedDungeonAttemptsForSpecifiedHero(string heroId, string battleId)
    {
        if (heroDungeonAttempts.ContainsKey(heroId))
        {
            var attempts = heroDungeonAttempts[heroId];
            if (attempts.dungeonAttempts.ContainsKey(battleId))
                return attempts.dungeonAttempts[battleId];
            else return 0;
        }
        else return 0;
    }
    /// <summary>
    /// Call this after loading. Packed strings that are empty keep the default 12 zeros. Empty
    /// fields between commas parse as 0. A packed string with a different count replaces the array
    /// with that length.
    /// </summary>
    public void HandleDeserialization()
	{
        // A null heroDungeonAttemptsPacked makes the foreach throw, so it must be loaded before
        // this call.
        SetHeroDungeonAttemptsPacked(heroDungeonAttemptsPacked);
		
		if (!string.IsNullOrEmpty(this.perVillageWinsPacked))
		{
			this.perVillageWins = Array.ConvertAll<string, int>(
                             this.perVillageWinsPacked.Split(new char[]{ ',' }),
                             (Converter<string, int>)((a) => { return string.IsNullOrEmpty(a) ? 0 : int.Parse(a); } ));
		}
		if (!string.IsNullOrEmpty(this.perVillageLosesPacked))
		{
			this.perVillageLoses = Array.ConvertAll<string, int>(
                              this.perVillageLosesPacked.Split(new char[]{ ',' }),
                              (Converter<string, int>)((a) => { return string.IsNullOrEmpty(a) ? 0 : int.Parse(a); } ));
		}
	}

	public string lastBattleId
	{
		get
		{
			return this._lastBattleId;
		}
		// Changing the battle id drops both cached refs and marks them valid again so the next
		// getter looks them up fresh.
		set
		{
			this._lastBattleId = value;
			this._lastBattleRef = null;
            this._lastBattleRefValid = true;

			this._lastMissionRef = null;
			this._lastMissionRefValid = true;
		}
	}

	private BattleRef GetLastBattleRef()
	{
		return Reference.GetReferenceById<BattleRef>(this._lastBattleId, ref this._lastBattleRef, ref this._lastBattleRefValid, false);
	}

	private MissionRef GetLastMissionRef(CoreContext core)
	{
		// A null core skips the lookup and returns whatever is cached.
		if (core != null && this._lastMissionRefValid && this._lastMissionRef == null)
		{
			Mission mission = core.missionManager.FindMissionByBattleId(this._lastBattleId);
			if (mission != null && mission.reference != null)
			{
				this._lastMissionRef = mission.reference;
			}
			else
			{
                this._lastMissionRefValid = false;
			}
		}
		return this._lastMissionRef;
	}

	private string GetLastMissionId_(CoreContext core)
	{
		// GetLastMissionRef fills _lastMissionRef, so the field read after the null check is the
		// same value.
		return (this.GetLastMissionRef(core) == null) ? string.Empty : this._lastMissionRef.id;
	}

	private int GetDungeonLevel()
	{
		return (this.GetLastBattleRef() == null) ? 0 : this._lastBattleRef.level;
	}

	private int GetDungeonDifficulty()
	{
		return (this.GetLastBattleRef() == null) ? 0 : this._lastBattleRef.difficultyLevel;
	}

	/// <summary>
	/// These static helpers return neutral values (0, false, empty) when core is null.
	/// </summary>
	public static int GetDungeonLevel(CoreContext core)
	{
		return (core == null) ? 0 : core.analytics.GetDungeonLevel();
	}

	public static int GetDungeonDifficulty(CoreContext core)
	{
		return (core == null) ? 0 : core.analytics.GetDungeonDifficulty();
	}

	public static bool IsPayer(CoreContext core)
	{
		return core != null && core.analytics.isPayer;
	}

	public static string GetLastBattleId(CoreContext core)
	{
		return (core == null) ? string.Empty : core.analytics.lastBattleId;
	}

	public static string GetLastMissionId(CoreContext core)
	{
		return (core == null) ? string.Empty : core.analytics.GetLastMissionId_(core);
	}
}

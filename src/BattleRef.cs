/*
 * Battle record loaded from reference data. After deserialization it wraps the loot texts as XML,
 * builds a LootConf from them and clears the per-difficulty caches. On first use, each delta and
 * minimum-damage getter parses its space-separated string into three values indexed by difficulty,
 * caches them in the matching array, and returns the requested entry. title and description prefer
 * the second localization id when it is set.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

using Zenmetor.Localization;

using Debug = UnityEngine.Debug;

public class BattleRef : ReferenceItem {
	public class LootConf {
		public List<float> rarities;
		public List<float> currencyRarities;
		public List<ItemTypeRef> itemTypes;
		public List<IItemRef> items;
		public int minLevel;
		public int maxLevel;
		public List<PlayerData.Currency> lootCurrencies;
		public LootTableRewardRef.Table lootTable;
		
		public class ReferenceAmountPair {
			public BaseCurrencyRef curRef;
			public IItemRef iitemRef;
			public int amount;
		}
	}
	
	public LootConf lootConf= null;
	
    public string sceneId;
    public string encounterId;

    /// <summary>
    /// Lazily filled caches for the strings below, one entry per difficulty.
    /// </summary>
    public float[] listDeltaDMG = null;
    public float[] listDeltaMagDMG = null;
    public float[] listDeltaHealDMG = null;
    public float[] listDeltaHP = null;
    public float[] listMinDamage = null;

    public float difficultyRating;
    public int difficultyLevel;
    public int xpReward;
    public int softReward;
    public int hardReward;
    /// <summary>
    /// Space-separated floats, one per difficulty, such as "1 1.2 1.5".
    /// </summary>
    public string deltaDMG;
    public string deltaMagDMG;
    public string deltaHealDMG;
    public string deltaHP;
    public string minDamage;
    public int maxEventPoints;

    public string loot;
    public int minAmount;
    public int maxAmount;
    public int minLevel;
    public int maxLevel;
    public float r_1_p;
    public float r_2_p;
    public float r_3_p;
    public float r_4_p;
    public float r_5_p;
    public List<string> lootIds;
    public int minBag;
    public int maxBag;
    public int minInBag;
    public int maxInBag;
    public float c_r_1_p;
    public float c_r_2_p;
    public float c_r_3_p;
    public float c_r_4_p;
    public float c_r_5_p;
    public string currenciesLoot;

    public string titleId;
    public string titleId2;
    public string descriptionId;
    public string descriptionId2;

    public float missionCooldownTime;

    public List<string> loadingTags;
    public string loadingKey;

    public int reviveHeroHardMin;
    public int reviveHeroHardMax;
    public int revivePartyHardMin;
    public int revivePartyHardMax;

    public int level;

    public BattleRef(string id) : base(id) {}

	public override void OnDeserialized () {
		base.OnDeserialized();

		var xmlDocument = new XmlDocument();
		// A local document is used only to turn both texts into elements that GetLootConf can read
		// as XML.
		var lootElem = MonoUtils.CreateElementFromText(xmlDocument, "loot", loot);
		var currenciesLootElem = MonoUtils.CreateElementFromText(xmlDocument, "currenciesLoot", currenciesLoot);
		lootConf = ActorXmlHelper.GetLootConf(this, lootElem, currenciesLootElem);

		// A record reused by a later build would otherwise keep values parsed from its earlier
		// strings.
		listDeltaDMG = null;
		listDeltaMagDMG = null;
		listDeltaHealDMG = null;
		listDeltaHP = null;
		listMinDamage = null;
	}

	public float GetDeltaDMG(int difficulty) {
		return this.GetParamByDifficulty(this.deltaDMG, ref this.listDeltaDMG, difficulty);
	}

	public float GetDeltaMagDMG(int difficulty) {
		return this.GetParamByDifficulty(this.deltaMagDMG, ref this.listDeltaMagDMG, difficulty);
	}

	public float GetDeltaHealDMG(int difficulty) {
		return this.GetParamByDifficulty(this.deltaHealDMG, ref this.listDeltaHealDMG, difficulty);
	}

	public float GetDeltaHP(int difficulty) {
		return this.GetParamByDifficulty(this.deltaHP, ref this.listDeltaHP, difficulty);
	}

	public float GetMinDamage(int difficulty) {
		return this.GetParamByDifficulty(this.minDamage, ref this.listMinDamage, difficulty);
	}

	/// <summary>
	/// Pads or trims the parsed values to exactly three: an empty string gives zeros, one value is
	/// repeated, two values repeat the second, and more than three keep the first three. For "1.2
	/// 1.5" the cache becomes {1.2, 1.5, 1.5}, and difficulty 2 returns 1.5. Parsing happens only
	/// while the cache is null.
	/// </summary>
	private float GetParamByDifficulty(string strList, ref float[] list, int difficulty)
	{
		if (list == null) {
			list = Reference.ParseFloatValues(strList);
			if (list.Length == 0) {
				list = new float[3];
			} else if (list.Length == 1) {
				list = new float[] { list[0], list[0], list[0] };
			} else if (list.Length == 2) {
				list = new float[] { list[0], list[1], list[1] };
			} else if (list.Length > 3) {
				list = new float[]{ list[0], list[1], list[2] };
			}
		}

		// A difficulty outside 0 to 2 throws IndexOutOfRangeException.
		return list[difficulty];
	}

    public string title
    {
        get
        {
            // Uses titleId2 when it is non-empty, otherwise titleId.
            return Strings.GetString(string.IsNullOrEmpty(this.titleId2) ? this.titleId : this.titleId2);
        }
        private set
        {
        }
    }

    public string description
    {
        get
        {
            return Strings.GetString(string.IsNullOrEmpty(this.descriptionId2) ? this.descriptionId : this.descriptionId2);
        }
        private set
        {
        }
    }
}

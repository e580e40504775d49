/*
 * Holds the player's saved wallet and settings: soft money, a list of named currency balances,
 * sound, music and notification flags, dialog counters and postponed rewards for each difficulty.
 * Changes to soft money and to currencies raise events only when the value actually changes.
 * Currencies are found by reference id, and an entry with amount 0 is created the first time an id
 * is used. Hard money is not kept here: assigning a positive value passes it to the wallet helper,
 * and reading it returns 0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenmetor.RuntimeDataProtection;
using UnityEngine;

public class PlayerData : Entity
{
	[Serializable]
	[XmlType("PlayerData.Configuration")]
	public new class Configuration : EntityConfiguration
	{
		public Encrypted<int> soft;
		public Encrypted<int> hard;

		public List<Currency> currencies = new List<Currency>();
	}

	public bool isSoundEnabled = true;
	public bool isMusicEnabled = true;
	public bool isLNEnabled = true;

	private Encrypted<int> _soft;
	private Encrypted<int> _hard;

	public event Action<int, int> OnHardChanged;
	public event Action<int, int> OnSoftChanged;
	public event Action<int, int, string> OnCurrencyChanged;

	public int hard
	{
		get { return 0; }
		set
		{
			if (value > 0)
				GWalletHelper.AddCurrency(value, "CREDIT_BALANCE_CARRIED_FORWARD", "Pre-existing balance added to gWallet");
		}
	}

	public int soft
	{
		get
		{
			return _soft;
		}
		set
		{
			int old = _soft;
			_soft = value;
			InvokeIfChanged(OnSoftChanged, old, _soft);
		}
	}

    /// <summary>
    /// Adds up the skill points each hero can still spend, using a new SkillsTreeCalculator for
    /// each hero.
    /// </summary>
    public int GetTotalUnspentSkillPoints( CoreContext coreCtx )
    {
        int result = 0;
        foreach ( var hero in coreCtx.heroes )
        {
            result += new SkillsTreeCalculator( hero ).GetCurAvailablePoints( coreCtx );
        }

        return result;
    }

	/// <summary>
	/// Only "soft" changes a balance; "hard" and any other name are ignored.
	/// </summary>
	public void AddMoney(string money,int delta)
	{
		if (money == "hard")
		{
		}
		else if (money == "soft")
		{
			soft += delta;
		}
		else
		{
		}
	}

    public Encrypted<int> lastRewardedPartyLevel = 0;

	private List<Currency> _currencies = new List<Currency>();
	public List<Currency> currencies
	{
		get
		{
			return _currencies;
		}
		set
		{
			_currencies = value;
		}
	}

	/// <summary>
	/// Reading an unknown id also adds an entry with amount 0, so even GetCurrency can make the
	/// list grow.
	/// </summary>
	private Currency GetCurrencyByRefId(string refId)
	{
		var currency = _currencies.Find((c) => c.refId == refId);
		if (currency == null)
		{
			_currencies.Add(currency = new Currency() { refId = refId });
		}
		return currency;
	}

	/// <summary>
	/// Applies the change to the entry and raises OnCurrencyChanged only if the amount moved. The
	/// event receives the previous amount, the val argument and the id, so SetCurrency(5) on a
	/// balance of 5 raises nothing.
	/// </summary>
	private void ChangeCurrency(int val, string refId, Action<Currency> action)
	{
		var currency = GetCurrencyByRefId(refId);
		int prevAmount = currency.amount;
		action.InvokeEvent(currency);
		if (prevAmount != currency.amount)
		{
			OnCurrencyChanged.InvokeEvent(prevAmount, val, refId);
		}
	}

	public int GetCurrency(string refId)
	{
		return GetCurrencyByRefId(refId).amount;
	}

	public void SetCurrency(int val, string refId)
	{
		ChangeCurrency(val, refId, (c) => c.amount = val);
	}

	public void AddCurrency(int val, string refId)
	{
		// Example: adding 3 to a balance of 10 leaves 13 and raises the event with (10, 3, refId).
		ChangeCurrency(val, refId, (c) => c.amount += val);
	}

	public void AddCurrency(Currency currency)
	{
		AddCurrency(currency.amount, currency.refId);
	}

	private void InvokeIfChanged(Action<int, int> action, int oldValue, int newValue)
	{
		if (oldValue != newValue)
		{
			action.InvokeEvent(oldValue, newValue);
		}
	}

	[XmlAttribute("rateMeMissionNumber")]
	public int rateMeMissionNumber;
	public int flurry_encounterAttempts;
	public int playhaven_returnsFromDungeon;

    public void ResetEventPoints(GameEventType gameEventType, App app)
    {
        // If no configured event type matches, no points are reset.
        var eventTypeConf = app.conf.events.eventTypes.Find(conf => conf.type == gameEventType);
        if (eventTypeConf != null)
        {
            SetCurrency(0, eventTypeConf.currencyPointId);
        }
    }

    public System.Collections.Generic.List<PostponedRewards> postponedRewards = new System.Collections.Generic.List<PostponedRewards>();

    [Serializable]
    public class PostponedRewards
    {
        public bool showPostponedRewardsAnimation;
        public System.Collections.Generic.List<App.IdAmountPair> list = new System.Collections.Generic.List<App.IdAmountPair>();
        public System.Collections.Generic.List<App.IdAmountPair> listInSave = new System.Collections.Generic.List<App.IdAmountPair>();

        /// <summary>
        /// With an empty list nothing happens, and listInSave and the animation flag keep their
        /// earlier values. Otherwise the last loot-table reward, if one is given, is appended,
        /// listInSave takes that list in place of its old contents, and a fresh list is started.
        /// </summary>
        public void PostponedRewardsToSave(LootTableRewardRef lastLootTableRewardRef)
        {
            if (list.Count > 0)
            {
                if (lastLootTableRewardRef != null)
                {
                    list.Add(new App.IdAmountPair(lastLootTableRewardRef.reward));
                }

                listInSave = list;
                list = new System.Collections.Generic.List<App.IdAmountPair>();
                showPostponedRewardsAnimation = true;
            }
        }

        public void ClearPostponedRewards()
        {
            list.Clear();
            listInSave.Clear();
            showPostponedRewardsAnimation = false;
        }
    }

    /// <summary>
    /// A null or empty list is rebuilt with three entries, one per difficulty, so indices 0 to 2
    /// are valid afterwards.
    /// </summary>
    public System.Collections.Generic.List<PostponedRewards> GetPostponedRewards()
    {
        if (postponedRewards == null || postponedRewards.Count == 0)
        {
            int difficultyCount = 3;
            postponedRewards = new System.Collections.Generic.List<PostponedRewards>();
            for (int j = 0; j < difficultyCount; ++j)
            {
                postponedRewards.Add(new PostponedRewards());
            }
        }

        return postponedRewards;
    }

    public void PostponedRewardsToSave(int difficulty, LootTableRewardRef lastLootTableRewardRef)
    {
        // difficulty must be less than the list's count, or the List indexer throws
        // ArgumentOutOfRangeException.
        GetPostponedRewards()[difficulty].PostponedRewardsToSave(lastLootTableRewardRef);
    }

    public void ClearPostponedRewards()
    {
        GetPostponedRewards().ForEach(pr => pr.ClearPostponedRewards());
    }

	public enum FirstContext
	{
		MAP,
		UI
	}

	public FirstContext firstContext;
	public string       firstUIContextScreen;

    public int lastTimeToUpgradeDialogShownIndex = 0;

    public int lastItemUpgradeReadyDialogShownIndex = 0;

	public class Currency
	{
		public string refId;

		private BaseCurrencyRef _reference;

		public Encrypted<int> amount = 0;

		public BaseCurrencyRef GetReference()
		{
			// _reference and _referenceValid belong to each Currency instance and are passed by
			// ref on every lookup.
			return Reference.GetReferenceById<BaseCurrencyRef>(refId, ref _reference, ref _referenceValid);
		}

		private bool _referenceValid = true;

		public CurrencyRef GetCurrencyReference()
		{
			return GetReference() as CurrencyRef;
		}
	}

	public Configuration GetCfg()
	{
		return cfg as Configuration;
	}

	public override void Configure(EntityConfiguration cfg)
	{
		base.Configure(cfg);
		var cf = GetCfg();

		// Assigning through soft raises OnSoftChanged when the saved value differs from the
		// current one.
		soft = cf.soft;

		// The configuration's list instance is used as is, so later currency changes modify that
		// same list.
		currencies = cf.currencies;
	}
}

/*
 * Holds a hero's saved state: reference id, party slot, encrypted level and experience, skill
 * lists and a training state that controls level-ups. AddXp adds experience up to the per-level
 * thresholds in Reference.cache.heroLevelRefs. Reaching a threshold sets training to NEED;
 * StartTraining then registers a global timer and sets UNDER, and LevelUp raises the level and
 * resets experience and training. Slot numbers come from a static set shared by all Hero
 * instances, which the constructor searches for the first free positive slot. Equipment queries
 * pass the hero's class reference to ItemStateCalculator.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenmetor.RuntimeDataProtection;
using UnityEngine;

public class Hero : Entity
{
	[Serializable]
	[XmlType("Hero.Configuration")]
	public new class Configuration : EntityConfiguration
	{
		public string refId;
		public int slot;
		public int level;
		public int deltaXp;
	}

	public string refId;

	/// <summary>
	/// Shared by every Hero instance and created on first access through _busySlotsProxy; the slot
	/// setter adds each newly assigned slot to it.
	/// </summary>
	private static HashSet<int> _busySlots = null;
	private HashSet<int> _busySlotsProxy { get { return _busySlots ?? (_busySlots = new HashSet<int>()); } set{ _busySlots = value; } }

	private int _slot;
	public int slot
	{
		get { return _slot; }
		set
		{
			// Assigning the current value does nothing: no StateChanged is raised and the shared
			// set is not touched.
			if ( value != _slot )
			{
				_slot = value;
				StateChanged();
			 	_busySlotsProxy.Add(_slot);
			}
		}
	}

	private Encrypted<int> _level = 1;
	public int level
	{
		get { return _level; }
		set
		{
            _level = value;
		}
	}
	public Encrypted<int> bonusSkillPoints = 0;
	public Encrypted<int> spentSkillPoints;

	public Encrypted<int> deltaXp		= 0;

	public List<string> abilities = new List<string>();
	public List<string> abilities_v2 = new List<string>();

	private ClassHeroRef _reference;
	private bool _referenceValid = true;
	public ClassHeroRef GetReference()
	{
		return Reference.GetReferenceById<ClassHeroRef>(refId, ref _reference, ref _referenceValid);
	}

	/// <summary>
	/// Finds the smallest positive integer not yet in the shared set; with {1,2,4} recorded, the
	/// loop stops at i = 3. Slot 0 is never chosen because i is incremented before the first check.
	/// </summary>
	public Hero()
	{
		bool done = false;

		int i = 0;
		while ( !done )
		{
			i += 1;
			done = ! _busySlotsProxy.Contains( i );
		}

		// _slot starts at 0 and i is at least 1, so the setter always runs here, raising
		// StateChanged and recording the slot.
		slot = i;
	}

	/// <summary>
	/// The new Hero's constructor runs first and records a free slot in the shared set; the
	/// initializer then overwrites _slot directly, bypassing the setter. Abilities,
	/// bonusSkillPoints and training keep their default values.
	/// </summary>
	public Hero Clone()
	{
		return new Hero
		{
			refId = refId,
			_slot = _slot,
			_level = _level,
			spentSkillPoints = spentSkillPoints,
			deltaXp = deltaXp,
		};
	}

	/// <summary>
	/// UNDEF means nothing is pending, NEED is set by AddXp when a threshold is reached, UNDER is
	/// set by StartTraining, and LevelUp returns to UNDEF.
	/// </summary>
	public enum TrainingState
	{
		UNDEF,
		NEED,
		UNDER
	}

	public TrainingState training = TrainingState.UNDEF;

	public void ResetSkills()
	{
		if (abilities != null)
			abilities.Clear();

		new SkillsTreeCalculator(this).Reset();
	}

	public ItemSlot EquipItem(IEquippable item, CoreContext ctx)
	{
		return ItemStateCalculator.EquipItem(item, ctx.EquipedItems(GetReference().id), GetReference(), true);
	}

	public ItemSlot EquipItem(IEquippable item, ItemSlot slot, CoreContext ctx)
	{
		return ItemStateCalculator.EquipItem(item, slot, GetReference(), ctx);
	}

	public bool CanEquipItem(IEquippable equippable)
	{
		return ItemStateCalculator.CanEquipItem(equippable.GetItemTypeRef(), GetReference());
	}

	public bool CanEquipItem(ItemTypeRef typeRef)
	{
		return ItemStateCalculator.CanEquipItem(typeRef, GetReference());
	}

	public ItemSlot WhereEquip(IEquippable equippable, CoreContext ctx)
	{
		return ItemStateCalculator.WhereEquip(equippable.GetItemTypeRef(), GetReference(), ctx);
	}

	public ItemSlot WhereEquip(ItemTypeRef typeRef, CoreContext ctx)
	{
		return ItemStateCalculator.WhereEquip(typeRef, GetReference(), ctx);
	}

    /// <summary>
    /// The value is always derived from refId; anything assigned to it is discarded.
    /// </summary>
    public string trainingTimerId
    {
        get { return GetTrainingTimerId(this); }
        set { }
    }

    public static string GetTrainingTimerId(Hero hero)
    {
        // For example, refId "knight" gives "knight_hero_training", so the timer is tied to the
        // hero's reference id.
        return hero.refId + "_hero_training";
    }

    public void StartTraining(App app, int amountSeconds)
    {
        StartTraining(app, this, amountSeconds);
    }

    public void CompleteTraining(App app)
    {
        CompleteTraining( app, this );
    }

    public static void CompleteTraining(App app, Hero hero)
    {
        // Only unregisters the timer and leaves training unchanged; LevelUp is what resets it to
        // UNDEF.
        if(hero.training == TrainingState.UNDER)
        {
            app.globalTimers.UnregisterTimer(GetTrainingTimerId(hero));
        }
    }

    public static void StartTraining(App app, Hero hero, int amountSeconds)
    {
        // Does nothing unless a level-up is pending; because the state then moves to UNDER, a
        // second call does not register another timer.
        if (hero.training == TrainingState.NEED)
        {
            app.globalTimers.RegisterTimerDurationFromNow(GetTrainingTimerId(hero), amountSeconds);
            hero.training = TrainingState.UNDER;


            // Saving and resetting local notifications happen only after the timer is registered
            // and the state has changed.
            app.SaveAll();
            app.gameNotifications.ResetLocalNotifications();
        }
    }

    public static Hero GetHeroById(CoreContext coreCtx, string refID)
    {
        foreach (var hero in coreCtx.heroes)
        {
            if (hero.refId == refID)
            {
                return hero;
            }
        }
        return null;
    }

    public static void TryReturnChangedHero( CoreContext coreCtx )
    {
        if (!string.IsNullOrEmpty(coreCtx.analytics.changedHeroId))
        {
            Hero changedHero = GetHeroById(coreCtx, coreCtx.analytics.changedHeroId);
            // A hero already at slot -1 or below is not moved. Otherwise the first of -1..-4 that
            // no party member uses is picked; with -1 and -2 taken, it picks -3. If all four are
            // taken, newSlot stays 0.
            if (changedHero != null && -1 < changedHero.slot)
            {
                int newSlot = 0;
                for (int i = 0; i < 4; ++i)
                {
                    if (null == coreCtx.heroesInParty.Get().Find(h => h.slot == (-i - 1)))
                    {
                        newSlot = -i - 1;
                        break;
                    }
                }
                changedHero.slot = newSlot;
            }

            // The id is cleared and a core save is flagged whether or not the hero was found.
            coreCtx.analytics.changedHeroId = String.Empty;
            coreCtx.app.saveFlags.Set( SaveManager.SaveType.Core );
        }
    }

	/// <summary>
	/// levels[level] holds the xp needed to leave the current level. With a threshold of 100 and
	/// deltaXp at 90, adding 5 stores 95. Adding 20 gives 110, which sets training to NEED; the 110
	/// is not stored, and CorrectDeltaXp lowers deltaXp only if it already stands at or above 100.
	/// </summary>
	public void AddXp( int delta )
	{
		var levels = Reference.cache.heroLevelRefs;
		int newDeltaXp = deltaXp + delta;
		// A total of zero or less, or a level already at the last entry, skips the threshold
		// check.
		if ( newDeltaXp > 0 && level < levels.Count )
		{
			int needrequaredXp = Mathf.RoundToInt( levels[level].deltaXp );
			if ( newDeltaXp < needrequaredXp )
			{
				deltaXp = newDeltaXp;
			}
			else
			{
                if (training == TrainingState.UNDEF)
                {
                    // The log and the move to NEED happen only on the first crossing, while
                    // training is still UNDEF.
                    GameAnalytics.Log_HERO_LEVELUP_TRAINING_AVAILABLE(this);
                    training = TrainingState.NEED;
                }
                CorrectDeltaXp(levels);
			}
		}

		// At the top level, experience is always reset to 0.
		if ( level == levels.Count )
		{
			deltaXp = 0;
		}
	}

    public int GetNextLvlXP()
    {
        var levels = Reference.cache.heroLevelRefs;
        if (level < levels.Count)
        {
            return Mathf.RoundToInt( levels[level].deltaXp );
        }

        return 0;
    }

	/// <summary>
	/// Experience and training are reset even at the top level, where the level itself is not
	/// raised.
	/// </summary>
	public void LevelUp( CoreContext coreCtx )
	{
		var levels = Reference.cache.heroLevelRefs;
		if ( level < levels.Count )
		{
			level++;

			coreCtx.RecalculatePartyLevel();
            coreCtx.app.socialHandler.ReportHeroLevel(level, true);
		}
		deltaXp = 0;
        training = TrainingState.UNDEF;
	}

	/// <summary>
	/// Caps deltaXp at one below the current threshold; with a threshold of 100, any value of 100
	/// or more becomes 99.
	/// </summary>
	private void CorrectDeltaXp( IList<ProgressLevelRef> levels )
	{
		if ( level < levels.Count )
		{
			int newDeltaXp = Mathf.RoundToInt( levels[level].deltaXp );
			if ( deltaXp >= newDeltaXp )
			{
				deltaXp = newDeltaXp - 1;
			}
		}
	}

	public Configuration GetCfg()
	{
		return cfg as Configuration;
	}

	/// <summary>
	/// slot is assigned through the setter, so the configured slot is also added to the shared set
	/// unless it equals the slot the constructor picked.
	/// </summary>
	public override void Configure(EntityConfiguration cfg)
	{
		base.Configure(cfg);
		var cf = GetCfg();

		refId = cf.refId;
		slot = cf.slot;
		level = cf.level;
		deltaXp = cf.deltaXp;
	}
}

/*
 * Represents an owned runic item: its reference id, owner, slot, upgrade level, rarity and partial
 * upgrade xp, with the last three held in encrypted ints. Stats derived from reference data are
 * cached and recomputed when the UI context's itemUnlockedLevel changes. Upgrading takes two
 * steps: GetUpgradeResult works out the next state and its costs without changing the item, and
 * ApplyUpgradeResult commits that state and refreshes all caches. Configure fills the item from
 * its configuration.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class RunicItem : Entity, IEquippable
{
    private RunicRef _reference;
    private ActorItemEffectProfile _effectProfile;
    private string _refId = string.Empty;
    private string _ownerId = string.Empty;
    private ItemSlot _slot = ItemSlot.INVENTORY;
    private bool _referenceValid = true;

    public Zenmetor.RuntimeDataProtection.Encrypted<int> upgrade = 0;
    public Zenmetor.RuntimeDataProtection.Encrypted<int> rarity = 0;
    public Zenmetor.RuntimeDataProtection.Encrypted<int> deltaXp = 0;

    /// <summary>
    /// The -1 tiers and NaN values mean nothing is cached yet, which forces the first getter call
    /// to compute.
    /// </summary>
    private int _lastTierMainProperty = -1;
    private int _lastTierMaxMainProperty = -1;
    private int _lastTierEffect = -1;
    private float _mainPropertyValue = float.NaN;
    private float _maxMainPropertyValue = float.NaN;
    private ActorProperty _mainProperty = ActorProperty.UNDEFINED;

    /// <summary>
    /// Holds the prospective upgrade, rarity and partial xp, plus the runes and evolution currency
    /// needed to reach them.
    /// </summary>
    public class UpgradeResult
    {
        public int costRunes;
        public int costEvolutionCurrencies;
        public int upgrade;
        public int rarity;
        public int deltaXp;
    }

	public RunicItem()
	{

    }

    [Serializable]
    [XmlType("RunicItem.Configuration")]
    public class Configuration : EntityConfiguration
    {
        public string refId;
        public string ownerId;
        public ItemSlot slot;
        public int upgrade;
        public int rarity;
    }

    /// <summary>
    /// Copies identity and progress only; the caches keep their initial sentinels and are rebuilt
    /// on first use.
    /// </summary>
    public RunicItem(RunicItem other) {
        this.id = other.id;
        this.refId = other.refId;
        this.slot = other.slot;
        this.ownerId = other.ownerId;
        this.upgrade = other.upgrade;
		this.rarity = other.rarity;
        this.deltaXp = other.deltaXp;
    }

    public string refId {
        get { return _refId; }
        set { _refId = value; }
    }

    public string ownerId
    {
        get { return _ownerId; }
        set { _ownerId = value; }
    }

    public bool isNew {get;set;}

    public ItemSlot slot {
        get { return _slot; }
        set {
            ItemSlot oldSlot = _slot;
            _slot = value;
            if (oldSlot != _slot) {
                StateChanged();
            } 
        }
    }

    public RunicRef GetReference() {
        // The cached reference and its validity flag are passed by ref, letting the lookup update
        // this item's cache.
        return Reference.GetReferenceById<RunicRef>(refId, ref _reference, ref _referenceValid);
    }

    public ItemTypeRef GetItemTypeRef() {
        // rarity indexes the reference components, so it must stay below the component count.
        return GetReference().components[(int)rarity].itemRef.typeRef;
    }

    public ItemRef GetItemRef() {
        return GetReference().components[(int)rarity].itemRef;
    }

    public ItemRarity GetRarity() {
        return (ItemRarity)(int)rarity;
    }

    public ActorItemEffectProfile GetItemEffect(CoreContext core) {
        if ((_effectProfile == null) || (_lastTierEffect != core.app.uiCtx.itemUnlockedLevel)) {
            UpdateItemEffect(core);
        }
        return _effectProfile;
    }

    private void UpdateItemEffect(CoreContext core) {
        _lastTierEffect = core.app.uiCtx.itemUnlockedLevel;
        // effectValues is indexed by itemUnlockedLevel - 1, so levels start at 1; at level 3 the
        // entry at index 2 is used.
        _effectProfile = ItemStateCalculator.GetUpgradedItemEffectProfile(
            GetItemRef(), 
            GetReference().components[(int)rarity].effectValues[_lastTierEffect - 1],
            upgrade);
    }

    public void GetMainProperty(out ActorProperty mainProperty, out float mainPropertyValue, CoreContext core)
    {
        if ((float.IsNaN(_mainPropertyValue)) || _lastTierMainProperty != core.app.uiCtx.itemUnlockedLevel) {
            UpdateMainProperty(core);
        }

        mainProperty = _mainProperty;
        mainPropertyValue = _mainPropertyValue;
    }

    public float GetMaxMainProperty(CoreContext core)
    {
        if ((float.IsNaN(_maxMainPropertyValue)) || _lastTierMaxMainProperty != core.app.uiCtx.itemUnlockedLevel) {
            UpdateMaxMainProperty(core);
        }

        return _maxMainPropertyValue;
    }

    private void UpdateMaxMainProperty(CoreContext core)
    {
        _lastTierMaxMainProperty = core.app.uiCtx.itemUnlockedLevel;
        ActorProperty maxProperty;
        float maxValue;
        // Uses the rarity's upgrade cap instead of the current upgrade, giving the value the item
        // reaches when fully upgraded at this rarity; the returned property is discarded.
        ActorConfCalculator.GetUpgradedMainPropertyValue(GetItemRef(), Reference.cache.rarityRefs[rarity].runicItemUpgradeForEvolution,
            GetReference().components[(int)rarity].bases[_lastTierMaxMainProperty - 1], 
            out maxProperty, out maxValue, core);
        _maxMainPropertyValue = maxValue;
    }

    private void UpdateMainProperty(CoreContext core)
    {
        _lastTierMainProperty = core.app.uiCtx.itemUnlockedLevel;
        ActorConfCalculator.GetUpgradedMainPropertyValue(GetItemRef(), 
            upgrade,
            GetReference().components[(int)rarity].bases[_lastTierMainProperty - 1],
            out _mainProperty, out _mainPropertyValue, core);
    }

    public bool ReadyToEvolve()
    {
        // Zero means the upgrade cap for this rarity, or the end of the progress table, has been
        // reached.
        return GetNextUpgradeDeltaXp() == 0;
    }

	public int GetUpgradeForEvolution()
	{
		return Reference.cache.rarityRefs[rarity].runicItemUpgradeForEvolution;
	}

    public int GetNextUpgradeDeltaXp()
    {
        IList<RunicProgressRef> progress = Reference.cache.runicItemProgressRefs;
        if ((upgrade < GetUpgradeForEvolution()) && (upgrade < progress.Count))
        {
            return progress[upgrade].xp[rarity];
        }
        return 0;
    }

    public UpgradeResult GetUpgradeResult(CoreContext core, int deltaXp_) {
        IList<RunicProgressRef> progress = Reference.cache.runicItemProgressRefs;
        IList<RarityRef> rarities = Reference.cache.rarityRefs;

        UpgradeResult result = new UpgradeResult();

        result.upgrade = upgrade;
        result.rarity = rarity;

        result.deltaXp = deltaXp;
        
        // At the cap this call evolves the item: it charges the current rarity's
        // runicEvolutionCost, moves to the next rarity and resets upgrade to 0. At the highest
        // rarity nothing changes and both costs stay 0.
        if (result.upgrade >= GetUpgradeForEvolution())
        {
            if (result.rarity < rarities.Count - 1)
            {
                result.costEvolutionCurrencies = Reference.cache.rarityRefs[result.rarity].runicEvolutionCost;
                ++result.rarity;

                result.upgrade = 0;
            }
        }
        else
        {
            // Adds the new xp to the stored partial xp and spends it level by level. Example:
            // stored 30, added 100, level costs 50 then 200. The first level charges 20 runes,
            // leaving 80. The next level is not reached, so 80 more runes are charged and kept as
            // partial xp, for 100 runes in total.
            int delta = result.deltaXp + deltaXp_;

            // The loop also stops at the cap or at the end of the table; any xp left over at that
            // point is dropped and not charged.
            while ((delta > 0)  && (result.upgrade < progress.Count) && (result.upgrade < GetUpgradeForEvolution()))
            {
                int cost = progress[result.upgrade].xp[result.rarity];
                if (delta < cost) {
                    result.costRunes += delta - result.deltaXp;
                    result.deltaXp = delta;
                    delta = 0;

                } else {

                    result.costRunes += cost - result.deltaXp;
                    ++result.upgrade;
                    delta -= cost;
                    result.deltaXp = 0;
                }
            }
        }

        return result;
    }

    public void ApplyUpgradeResult(UpgradeResult upgradeResult, CoreContext core) {
        upgrade = upgradeResult.upgrade;
        rarity = upgradeResult.rarity;
        deltaXp = upgradeResult.deltaXp;

        // All three caches are rebuilt because upgrade and rarity may have changed even though the
        // tier did not.
        UpdateItemEffect(core);
        UpdateMainProperty(core);
        UpdateMaxMainProperty(core);
    }

    public bool isUpgradable() {
        // Reads the cached main property, so it returns false until GetMainProperty or
        // ApplyUpgradeResult has computed it.
        return (_mainProperty != ActorProperty.UNDEFINED);
    }

    public IEquippable Equip(string ownerId, ItemSlot slot) {
        return ItemStateCalculator.Equip(this, ownerId, slot);
    }

    public IEquippable UnEquip() {
        return ItemStateCalculator.UnEquip(this);
    }

    public Configuration GetCfg()
    {
        return cfg as Configuration;
    }

    public override void Configure(EntityConfiguration cfg)
    {
        base.Configure(cfg);
        Configuration conf = GetCfg();
        this.refId = conf.refId;
        this.ownerId = conf.ownerId;
        this.slot = conf.slot;
        // The configuration has no partial xp field, so configuring always starts at zero xp;
        // setting slot through its property may raise StateChanged.
        this.deltaXp = 0;
        this.upgrade = conf.upgrade;
        this.rarity = conf.rarity ; 
    }
}

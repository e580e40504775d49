/*
 * Builds and tracks dungeon loot. InitLootForCombats runs the Add*ToLoot steps to fill a Reward
 * per combat stage with soft, hard, items and currency bags, and also sets per-transition soft,
 * currency and XP amounts. Loot is spawned as DungeonLoot entities through the Add*Loot methods.
 * Loot that cannot be lost is counted in DungeonStatisticsResolver at creation; loot that can be
 * lost is counted only when its token is picked up in GetLoot. At the end of a dungeon, remaining
 * safe loot is shown and removed; after a death, lost loot and its tokens are discarded.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DungeonLootResolver : GameProcess
{
    /// <summary>
    /// Planned loot for one combat stage. The list getters create an empty list on first read, so
    /// callers can add to them without null checks, even after a setter stored null.
    /// </summary>
    public class Reward
    {
        public Zenmetor.RuntimeDataProtection.Encrypted<int> soft;
        public Zenmetor.RuntimeDataProtection.Encrypted<int> hard;
        private List<DungeonLoot.Currency> _currencies;
        private List<DungeonLoot.IItem> _items;

        public List<DungeonLoot.Currency> currencies
        {
            get
            {
                if (null == _currencies)
                {
                    _currencies = new List<DungeonLoot.Currency>();
                }
                return _currencies;
            }
            set { _currencies = value; }
        }

        public List<DungeonLoot.IItem> items
        {
            get
            {
                if (null == _items)
                {
                    _items = new List<DungeonLoot.IItem>();
                }
                return _items;
            }
            set { _items = value; }
        }
    }

    /// <summary>
    /// The filter is built over the context's entity collection; loot is added to and removed from
    /// that same collection.
    /// </summary>
    public DungeonLootResolver(DungeonContext ctx)
    {
        _ctx = ctx;
        filter_allLoot = new EntityClassFilter<DungeonLoot>(ctx.entities);
    }

    private DungeonContext _ctx;
    public EntityClassFilter<DungeonLoot> filter_allLoot;

    /// <summary>
    /// Filled by InitLootForCombats with one Reward per combat stage; the accessors that read it
    /// need that call first.
    /// </summary>
    private Dictionary<CombatStage, Reward> _lootForCombats;
    /// <summary>
    /// Static scratch list shared by all instances, cleared at the start of each GetItemRef call
    /// before candidates are gathered into it.
    /// </summary>
    private static List<IItemRef> _tmpLootRefs = new List<IItemRef>();
    /// <summary>
    /// Soft per transition: the transition share of rate-adjusted soft split over the gaps between
    /// stages, or 0 with a single stage.
    /// </summary>
    public int amountSoftForTransition { get; private set; }
    public List<DungeonLoot.Currency> currenciesForTransition = new List<DungeonLoot.Currency>();
    public int amountCurrenciesForTransition { get; private set; }
    public float amountXpForCombat { get; private set; }
    public LootTableRewardRef currentLootTableRewardRef;

    /// <summary>
    /// Gathers item refs across all stages, skipping items marked postponed.
    /// </summary>
    public List<IItemRef> GetAllLootItems()
    {
        var result = new List<IItemRef>();
        foreach (var entry in _lootForCombats)
        {
            if (null != entry.Value.items)
            {
                foreach (var item in entry.Value.items)
                {
                    if (!item.postponed)
                    {
                        result.Add(item.iitemRef);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The dictionary indexer throws for a stage that was not among the stages at initialisation.
    /// </summary>
    public Reward GetRewardForCombat(CombatStage combat)
    {
        return _lootForCombats[combat];
    }

    /// <summary>
    /// Picks a rarity by weighted raffle, then a random ref of that rarity within the level range
    /// and allowed item types; returns null if the raffle gives a negative index or nothing
    /// matches.
    /// </summary>
    private IItemRef GetItemRef(BattleRef.LootConf lootConf)
    {
        _tmpLootRefs.Clear();
        var index = RandomUtils.RaffleOff(lootConf.rarities); // get index of one of the rarities
        if (0 > index) { _tmpLootRefs.Clear(); return null; }

        var refsInRarity = _ctx.app.coreCtx.lootItemRefs[index]; // get all ItemRefs with specific rarity
        for (int i = 0; i < refsInRarity.Count; i++)  // find all possible refs based on restriction in LootConf
        {
            var refInRarity = refsInRarity[i];
            if (refInRarity.level < lootConf.minLevel) { continue; }
            // The break stops at the first ref above maxLevel, so this depends on refsInRarity
            // being ordered by ascending level.
            if (lootConf.maxLevel < refInRarity.level) { break; }
            // A null itemTypes list means any item type is allowed.
            if (null != lootConf.itemTypes && !lootConf.itemTypes.Contains(refInRarity.typeRef)) { continue; }
            _tmpLootRefs.Add(refInRarity);
        }
        return 0 < _tmpLootRefs.Count ? _tmpLootRefs[UnityEngine.Random.Range(0, _tmpLootRefs.Count)] : null;
    }

    private LootTableRewardRef GetPossibleReward(BattleRef.LootConf lootConf)
    {
        LootTableRewardRef result = null;
        if (null != lootConf.lootTable)
        {
            // Weights are chosen by the current event difficulty, and the raffled index selects
            // the reward at the same position.
            var index = RandomUtils.RaffleOff(lootConf.lootTable.probabilities[_ctx.eventDifficulty]);
            if (0 <= index) { result = lootConf.lootTable.rewards[index]; }
        }
        return result;
    }

    /// <summary>
    /// Picks a random non-runic currency whose rarity value equals the given number, or null when
    /// there is none.
    /// </summary>
    private static CurrencyRef GetCurrencyRefByRarity(int rarity)
    {
        var candidates = Reference.GetList<CurrencyRef>().Where(c => (int)c.rarity == rarity && c.runic == 0).ToList();
        if (0 < candidates.Count) { return candidates[UnityEngine.Random.Range(0, candidates.Count)]; }
        return null;
    }

    private CurrencyRef GetCurrencyRef(BattleRef.LootConf lootConf)
    {
        // The raffled index is used directly as the rarity value.
        var index = RandomUtils.RaffleOff(lootConf.currencyRarities);
        if (0 <= index) { return GetCurrencyRefByRarity(index); }
        return null;
    }

    /// <summary>
    /// Starts at 100 and adds each party hero's deviation from 100. Two heroes at 105 and 110 give
    /// 100 + 5 + 10 = 115; an empty party gives 100.
    /// </summary>
    private float GetSoftRate()
    {
        var result = 100f;
        _ctx.app.coreCtx.heroesInParty.Get().ForEach((h) =>
        {
            var heroState = new HeroState(h, _ctx.app.coreCtx);
            result += (heroState.softRate - 100f);
        });
        return result;
    }

    /// <summary>
    /// Needs Reward entries for every stage, so it must run after AddSoftToLoot.
    /// </summary>
    private void AddItemsToLoot(CombatStage[] combats)
    {
        var lootConf = _ctx.currentBattle.battleRef.lootConf;
        // Unity's int Random.Range excludes its maximum, so +1 makes maxAmount reachable: min 2
        // and max 4 give 2, 3 or 4 draws. Draws with no matching ref add nothing.
        var lootCount = UnityEngine.Random.Range(_ctx.currentBattle.battleRef.minAmount, _ctx.currentBattle.battleRef.maxAmount + 1);

        var stageBag = new List<CombatStage>();
        var combatsForRandomPlacementItems = combats;
        // With more than one stage and fixed items present, stage 0 is left out of random
        // placement, since the fixed items go to a stage of their own below.
        if (1 < combats.Length && null != lootConf.items)
        {
            combatsForRandomPlacementItems = new CombatStage[combats.Length - 1];
            Array.Copy(combats, 1, combatsForRandomPlacementItems, 0, combats.Length - 1);
        }
        for (int i = 0; i < lootCount; ++i) // randomly place all items into combat stages
        {
            var ir = GetItemRef(lootConf);
            if (null != ir)
            {
                // stageBag is kept for the whole loop and passed to each GetUniqueElement call.
                var reward = _lootForCombats[RandomUtils.GetUniqueElement(stageBag, combatsForRandomPlacementItems)];
                reward.items.Add(new DungeonLoot.IItem(ir, false));
            }
        }
        // Fixed items go to the first stage normally and to the last stage in the tutorial.
        var posForPostponedItems = _ctx.app.coreCtx.isTutorial ? combats.Length - 1 : 0;
        var posisponedReward = _lootForCombats[combats[posForPostponedItems]];
        if (null != lootConf.items)
        {
            foreach (var itemRef in lootConf.items) // place all posponed items in separate combat as loot
            {
                posisponedReward.items.Add(new DungeonLoot.IItem(itemRef, false));
            }
        }
    }

    /// <summary>
    /// The rolled loot-table reward and any stored postponed rewards go to the last stage.
    /// </summary>
    private void AddPossibleRewardToLoot(CombatStage[] combats)
    {
        var combatForPossibleLoot = _lootForCombats[combats[combats.Length - 1]];
        currentLootTableRewardRef = GetPossibleReward(_ctx.currentBattle.battleRef.lootConf);
        if (null != currentLootTableRewardRef)
        {
            if (currentLootTableRewardRef.reward.IsItem())
            {
                // The postponed flag follows the context, so this reward may be kept for a later
                // run rather than handed out now.
                combatForPossibleLoot.items.Add(new DungeonLoot.IItem(currentLootTableRewardRef.reward.id, _ctx.possibleLootPosponed));
            }
            else if (currentLootTableRewardRef.reward.IsCurrency())
            {
                combatForPossibleLoot.currencies.Add(new DungeonLoot.Currency(currentLootTableRewardRef.reward.id, currentLootTableRewardRef.amount, _ctx.possibleLootPosponed));
            }
        }

        // Stored postponed rewards for this difficulty are released only in event battles where
        // the current roll is not itself postponed.
        if (!_ctx.possibleLootPosponed && 0 < _ctx.app.coreCtx.player.GetPostponedRewards()[_ctx.eventDifficulty].list.Count && _ctx.isEventBattle)
        {
            (_ctx.app.coreCtx.player.GetPostponedRewards()[_ctx.eventDifficulty].list).ForEach(pReward =>
            {
                if (pReward.IsItem())
                {
                    // Item ids that do not resolve to a ref are skipped.
                    var itemRef = Reference.GetIItemRef(pReward.id);
                    if (null != itemRef)
                    {
                        combatForPossibleLoot.items.Add(new DungeonLoot.IItem(itemRef, false));
                    }
                }
                else if (pReward.IsCurrency())
                {
                    combatForPossibleLoot.currencies.Add(new DungeonLoot.Currency(pReward.id, pReward.amount, false));
                }
            });
        }

    }

    /// <summary>
    /// Hard goes to the first stage and only when the battle's hard reward is positive; otherwise
    /// the 0 set by AddSoftToLoot stays.
    /// </summary>
    private void AddHardToLoot(CombatStage[] combats)
    {
        var combatForHard = _lootForCombats[combats[0]];
        if (0 < _ctx.currentBattle.battleRef.hardReward) { combatForHard.hard = _ctx.currentBattle.battleRef.hardReward; }
    }

    /// <summary>
    /// Must run first: it replaces every stage's entry with a new Reward, which the later steps
    /// read and extend. At least one stage is required, as the last element is indexed.
    /// </summary>
    private void AddSoftToLoot(CombatStage[] combats)
    {
        var baseDropSoft = _ctx.currentBattle.battleRef.softReward * GetSoftRate() / 100f;

        var missionSalary = _ctx.app.conf.loot.missionSoftRewardPart;
        var transitionSalary = _ctx.app.conf.loot.transitionSoftRewardPart;

        var rest = 1f - missionSalary;

        // Example: softReward 1000 and soft rate 110 give base 1100; with missionSalary 0.2 and 4
        // stages each stage gets ceil(1100 × 0.8 / 4) = 220.
        var softForCombat = UnityEngine.Mathf.CeilToInt(baseDropSoft * rest / combats.Length); // base soft for each stage

        foreach (var combat in combats)
        {
            _lootForCombats[combat] = new Reward { soft = softForCombat, hard = 0 };
        }

        var combatForExtraSoft = _lootForCombats[combats[combats.Length - 1]];
        // The mission share uses the raw softReward, not the rate-adjusted base: ceil(1000 × 0.2)
        // = 200 more, so the last stage holds 420 in that example.
        combatForExtraSoft.soft += UnityEngine.Mathf.CeilToInt(_ctx.currentBattle.battleRef.softReward * missionSalary); // extra soft for last combat stage

        // Same example with transitionSalary 0.1: round(1100 × 0.1 / 3) = round(36.67) = 37 per
        // transition.
        amountSoftForTransition = 1 >= combats.Length ? 0 : UnityEngine.Mathf.RoundToInt((baseDropSoft * transitionSalary) / (combats.Length - 1));
    }

    /// <summary>
    /// Rolls currency bags into random stages and, for each bag, a smaller bag in the next-lower
    /// rarity for transitions. Then it adds fixed currencies: event currencies to the last stage
    /// and others to the first.
    /// </summary>
    private void AddCurrenciesToLoot(CombatStage[] combats)
    {
        // Reused below as a bag counter before it is turned into a per-transition count.
        amountCurrenciesForTransition = 0;
        var lootConf = _ctx.currentBattle.battleRef.lootConf;
        var lootCount = UnityEngine.Random.Range(_ctx.currentBattle.battleRef.minBag, _ctx.currentBattle.battleRef.maxBag + 1);

        var stageBag = new List<CombatStage>();
        for (int i = 0; i < lootCount; ++i) // randomly place all currencies into combat stages
        {
            var cr = GetCurrencyRef(lootConf);
            if (null != cr)
            {
                var reward = _lootForCombats[RandomUtils.GetUniqueElement(stageBag, combats)];
                // The int roll includes maxInBag; the float roll then places the amount between
                // half and all of it. For 10 the result is 5 to 10 before lootMultiplier and
                // rounding up.
                float amount = UnityEngine.Random.Range(_ctx.currentBattle.battleRef.minInBag, _ctx.currentBattle.battleRef.maxInBag + 1);
                amount = UnityEngine.Random.Range(amount / 2, amount);
                reward.currencies.Add(new DungeonLoot.Currency(cr.id, Mathf.CeilToInt(amount * cr.lootMultiplier), false));

                var newAmount = amount * _ctx.app.conf.loot.transitionCurrenciesRewardPart;
                // One rarity lower, never below 0; the transition bag is at least 1 after its own
                // multiplier.
                var transitionCurrencyRef = GetCurrencyRefByRarity(Mathf.Max(0, (int)cr.rarity - 1));
                currenciesForTransition.Add(new DungeonLoot.Currency(transitionCurrencyRef.id, Mathf.Max(1, Mathf.CeilToInt(newAmount * transitionCurrencyRef.lootMultiplier)), false));
                amountCurrenciesForTransition++;
            }
        }
        // Bags spread over the gaps between stages and rounded up: 5 bags over 3 stages give
        // ceil(5 / 2) = 3.
        amountCurrenciesForTransition = 1 >= combats.Length ? 0 : Mathf.CeilToInt((float)amountCurrenciesForTransition / (float)(combats.Length - 1));

        var lastCombatLoot = _lootForCombats[combats[combats.Length - 1]];
        var firstCombatLoot = _lootForCombats[combats[0]];

        var eventCurrencyMultiplier = 1f;
        // The multiplier stays 1 unless this is an event battle with an active event; it is then
        // picked by difficulty.
        if (_ctx.isEventBattle && null != _ctx.app.coreCtx.gameEventManager.currentEvent)
        {
            eventCurrencyMultiplier = _ctx.app.coreCtx.gameEventManager.currentEvent.eventRef.currencyMultipliers[_ctx.eventDifficulty];
        }

        lootConf.lootCurrencies.ForEach(ec =>
        {
            if (ec.GetReference() is EventCurrencyRef)
            {
                lastCombatLoot.currencies.Add(new DungeonLoot.Currency(ec.refId, Mathf.CeilToInt(ec.amount * eventCurrencyMultiplier), false));
            }
            else
            {
                firstCombatLoot.currencies.Add(new DungeonLoot.Currency(ec, false));
            }
        });
    }

    /// <summary>
    /// Order matters: AddSoftToLoot creates the per-stage entries the other steps read, and
    /// AddPossibleRewardToLoot adds last.
    /// </summary>
    public void InitLootForCombats()
    {
        _lootForCombats = new Dictionary<CombatStage, Reward>();
        var allStages = _ctx.processes.Get<DungeonStagesResolver>().GetCombatStages().ToArray();
        AddSoftToLoot(allStages);
        AddHardToLoot(allStages);
        AddItemsToLoot(allStages);
        AddCurrenciesToLoot(allStages);
        AddPossibleRewardToLoot(allStages);


        // XP is split evenly as a float: 100 XP over 3 stages gives 33.33 per combat.
        amountXpForCombat = (float)_ctx.currentBattle.battleRef.xpReward / allStages.Length;
    }

    /// <summary>
    /// Maps prefab names to counts: fixed counts for soft, hard, item and epic item, plus 2 for
    /// each distinct prefab of a non-postponed currency, whether stage loot or transition loot.
    /// </summary>
    public Dictionary<string, int> GetLootPrefabs()
    {
        var result = new Dictionary<string, int>();
        result[GetLootPrefabName(DungeonLoot.LootType.SOFT, string.Empty)] = 15;
        result[GetLootPrefabName(DungeonLoot.LootType.HARD, string.Empty)] = 1;
        result[GetLootPrefabName(DungeonLoot.LootType.ITEM, string.Empty)] = 2;
        result[GetLootPrefabName(DungeonLoot.LootType.EPIC_ITEM, string.Empty)] = 2;

        var currenciesPrefab = new List<string>();
        foreach (var item in _lootForCombats)
        {
            if (null != item.Value.currencies) // collect uniq names
            {
                item.Value.currencies.ForEach(
                    c =>
                    {
                        if (!c.postponed)
                        {
                            var name = GetLootPrefabName(DungeonLoot.LootType.CURRENCY, c.currency.refId);
                            if (!currenciesPrefab.Contains(name)) { currenciesPrefab.Add(name); }
                        }
                    }
                );
            }
        }
        foreach (var transit in currenciesForTransition) // collect uniq names
        {
            if (!transit.postponed)
            {
                var name = GetLootPrefabName(DungeonLoot.LootType.CURRENCY, transit.currency.refId);
                if (!currenciesPrefab.Contains(name)) { currenciesPrefab.Add(name); }
            }
        }

        currenciesPrefab.ForEach(prefabName => { result[prefabName] = 2; });

        return result;
    }

    private int _nextLootId;
    /// <summary>
    /// Each read increments before returning, so the first id is "loot 1" and every read uses up a
    /// number.
    /// </summary>
    private int nextLootId
    {
        get
        {
            _nextLootId++;
            return _nextLootId;
        }
    }

    /// <summary>
    /// The string "hard" selects HARD; any other value selects SOFT.
    /// </summary>
    public DungeonLoot AddMoneyLoot(int amount, bool canBeLost, string currency)
    {
        var loot = new DungeonLoot();
        loot.type = "hard" == currency ? DungeonLoot.LootType.HARD : DungeonLoot.LootType.SOFT;
        loot.amount = amount;
        loot.canBeLost = canBeLost;
        loot.id = "loot " + nextLootId;

        _ctx.entities.Add(loot);

        // Safe loot is counted at once; lost-able loot is counted only when picked up in GetLoot,
        // so nothing is counted twice.
        if (!canBeLost)
        {
            if ("hard" == currency) { CollectLootHard(amount); }
            else { CollectLootSoft(amount); }
        }

        return loot;
    }

    public DungeonLoot AddItemLoot(DungeonLoot.IItem iitem, bool isEpic, bool canBeLost)
    {
        var loot = new DungeonLoot();
        loot.type = isEpic ? DungeonLoot.LootType.EPIC_ITEM : DungeonLoot.LootType.ITEM;
        loot.iitem = iitem;
        loot.canBeLost = canBeLost;
        loot.id = "loot " + nextLootId;

        _ctx.entities.Add(loot);

        if (!canBeLost)
        {
            CollectLootItem(iitem);
        }

        return loot;
    }

    public DungeonLoot AddCurrencyLoot(DungeonLoot.Currency currency, bool canBeLost)
    {
        var loot = new DungeonLoot();
        loot.type = DungeonLoot.LootType.CURRENCY;
        loot.canBeLost = canBeLost;
        loot.id = "loot " + nextLootId;
        loot.currency = currency;

        _ctx.entities.Add(loot);

        if (!canBeLost)
        {
            CollectLootCurrency(currency);
        }

        return loot;
    }

    private void ShowItemInfo(IItemRef iitemRef, Token token)
    {
        if (null != token)
        {
            var pos = _ctx.WorldToUIPosition(token.position);
            var textStyle = UIFloatingStyle.COMBAT_GENERIC;
            // Runic items are shown as COMMON; rarities without a case below keep the generic
            // style.
            ItemRarity rarity = iitemRef.IsRunic() ? ItemRarity.COMMON : iitemRef.GetItemRef().rarity;

            switch (rarity)
            {
                case ItemRarity.RARITY_1: textStyle = UIFloatingStyle.COMBAT_LOOT_RARITY1; break;
                case ItemRarity.RARITY_2: textStyle = UIFloatingStyle.COMBAT_LOOT_RARITY2; break;
                case ItemRarity.RARITY_3: textStyle = UIFloatingStyle.COMBAT_LOOT_RARITY3; break;
                case ItemRarity.RARITY_4: textStyle = UIFloatingStyle.COMBAT_LOOT_RARITY4; break;
                case ItemRarity.RARITY_5: textStyle = UIFloatingStyle.COMBAT_LOOT_RARITY5; break;
                default: break;
            }
            UIFloatingManager.AddItem(iitemRef.GetItemRef(), pos, textStyle);
        }
    }

    private void ShowCurrencyInfo(PlayerData.Currency currency, Token token)
    {
        if (null != token)
        {
            var pos = _ctx.WorldToUIPosition(token.position);
            UIFloatingStyle textStyle = UIFloatingStyle.COMBAT_LOOT_CURRENCY;
            UIFloatingManager.AddCurrency(currency, pos, textStyle);
        }
    }
    /// <summary>
    /// The format string takes quantity as its single argument.
    /// </summary>
    private void ShowMoneyInfo(bool isHard, int quantity, string currency, Token token)
    {
        if (null != token)
        {
            var pos = _ctx.WorldToUIPosition(token.position);
            UIFloatingStyle textStyle;
            string text;
            if ("hard" == currency)
            {
                text = Zenmetor.Localization.Strings.GetString("IDS_LOOT_FLOATING_TEXT_GEMS_ANDROID");
                textStyle = UIFloatingStyle.COMBAT_LOOT_HARD;
            }
            else
            {
                text = Zenmetor.Localization.Strings.GetString("+ {0} coins");
                textStyle = UIFloatingStyle.COMBAT_LOOT_SOFT;
            }
            text = string.Format(text, quantity);
            UIFloatingManager.AddText(text, pos, textStyle);
        }
    }

    public void CollectLootItem(DungeonLoot.IItem iitem)
    {
        var statisticsResolver = _ctx.processes.Get<DungeonStatisticsResolver>();
        statisticsResolver.lootItems.Add(iitem);
    }

    public void CollectLootSoft(int amount)
    {
        var statisticsResolver = _ctx.processes.Get<DungeonStatisticsResolver>();
        statisticsResolver.generalSoftInDungeon = statisticsResolver.generalSoftInDungeon + amount;
    }

    public void CollectLootHard(int amount)
    {
        var statisticsResolver = _ctx.processes.Get<DungeonStatisticsResolver>();
        statisticsResolver.generalHardInDungeon = statisticsResolver.generalHardInDungeon + amount;
    }

    public void CollectLootCurrency(DungeonLoot.Currency currency)
    {
        var statisticsResolver = _ctx.processes.Get<DungeonStatisticsResolver>();
        statisticsResolver.lootCurrencies.Add(currency);
    }

    /// <summary>
    /// Counts only loot that can be lost, since the rest was counted when it was created; it then
    /// shows floating text and removes the entity. Null loot does nothing.
    /// </summary>
    private void GetLoot(DungeonLoot loot, Token token)
    {
        if (loot != null)
        {
            if (loot.type == DungeonLoot.LootType.SOFT)
            {
                if (loot.canBeLost) { CollectLootSoft(loot.amount); }
                ShowMoneyInfo(false, loot.amount, "soft", token);
            }
            else if (loot.type == DungeonLoot.LootType.HARD)
            {
                if (loot.canBeLost) { CollectLootHard(loot.amount); }
                ShowMoneyInfo(false, loot.amount, "hard", token);
            }
            else if (loot.type == DungeonLoot.LootType.CURRENCY)
            {
                if (loot.canBeLost) { CollectLootCurrency(loot.currency); }
                ShowCurrencyInfo(loot.currency.currency, token);
            }
            else
            {
                if (loot.canBeLost) { CollectLootItem(loot.iitem); }
                ShowItemInfo(loot.iitem.iitemRef, token);
            }

            _ctx.entities.Remove(loot);
        }
    }

    /// <summary>
    /// Finds the loot whose id matches the token's outer entity id. With no match, GetLoot does
    /// nothing, but the effect still plays and the token is removed.
    /// </summary>
    public void TryGetLootByToken(Token token)
    {
        TryGetLootByToken(filter_allLoot.FirstOrDefault(l => l.id == token.outterEntityId), token);
    }

    private void RemoveToken(Token token)
    {
        if (null != token)
        {
            token.RemoveFromScene();
            _ctx.entities.Remove(token);
        }
    }

    /// <summary>
    /// Loot is handled before the token is removed, so the token position is still available for
    /// the floating text and effect.
    /// </summary>
    private void TryGetLootByToken(DungeonLoot loot, Token token)
    {
        GetLoot(loot, token);
        if (null != token)
        {
            var fx = new ActorFX(DungeonUtils.LoadFXPrefab(_ctx.app.conf.globalEffects.selectionEffectName));
            fx.Start(token.position, 0.4f);
        }
        RemoveToken(token);
    }

    /// <summary>
    /// Only loot that cannot be lost is handled here; it was already counted, so this just shows it
    /// and removes it with its token.
    /// </summary>
    public void GetAllRestLoot() // call whene dungeon is ending
    {
        // The list is built first, so removals inside the loop do not affect the set being
        // iterated.
        var restLoots = filter_allLoot.Where(l => !l.canBeLost).ToList();
        foreach (var l in restLoots)
        {
            var loot = l;
            TryGetLootByToken(loot, _ctx.filter_allTokens.FirstOrDefault(t => loot.id == t.outterEntityId));
        }
    }

    /// <summary>
    /// Discards loot that can be lost, which was never counted, and its tokens; the statistics flag
    /// is set only when at least one such loot existed.
    /// </summary>
    public void RemoveAllLostLoot() // call when death (after respawn)
    {
        var statisticsResolver = _ctx.processes.Get<DungeonStatisticsResolver>();
        var lostLoots = filter_allLoot.Where(l => l.canBeLost).ToList();
        foreach (var l in lostLoots)
        {
            var loot = l;
            _ctx.entities.Remove(loot);
            RemoveToken(_ctx.filter_allTokens.FirstOrDefault(t => loot.id == t.outterEntityId));

            statisticsResolver.bagsInTransitionsWasLost = true;
        }
    }

    public GameObject GetLootPrefab(DungeonLoot.LootType type)
    {
        return GetLootPrefab(type, string.Empty);
    }

    /// <summary>
    /// Item prefabs have fixed names; soft, hard and other currencies take the lootPrefab of their
    /// currency ref. A type with no case gives an empty string.
    /// </summary>
    public string GetLootPrefabName(DungeonLoot.LootType type, string refId)
    {
        string prefabName = string.Empty;
        switch (type)
        {
            case DungeonLoot.LootType.ITEM: prefabName = "b_lootItem"; break;
            case DungeonLoot.LootType.EPIC_ITEM: prefabName = "b_lootEpicItem"; break;
            case DungeonLoot.LootType.SOFT: prefabName = GetPrefabNameForCurrency("currency_soft"); break;
            case DungeonLoot.LootType.HARD: prefabName = GetPrefabNameForCurrency("currency_hard"); break;
            case DungeonLoot.LootType.CURRENCY: prefabName = GetPrefabNameForCurrency(refId); break;
        }

        return prefabName;
    }
    public GameObject GetLootPrefab(DungeonLoot.LootType type, string refId)
    {
        string prefabName = GetLootPrefabName(type, refId);

        return DungeonUtils.LoadFXPrefab(prefabName);
    }

    private string GetPrefabNameForCurrency(string currencyId)
    {
        var currencyRef = Reference.Get<BaseCurrencyRef>(currencyId);
        return currencyRef.lootPrefab;
    }

    /// <summary>
    /// Passes the currency's ref id when the loot carries a currency, otherwise an empty string,
    /// which non-currency types ignore.
    /// </summary>
    public GameObject InstantiateLoot(DungeonLoot loot)
    {
        return GameObjectCache.Instantiate(GetLootPrefab(loot.type, loot.currency != null ? loot.currency.currency.refId : string.Empty));
    }
}

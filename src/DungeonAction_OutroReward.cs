/*
 * Computes and grants the rewards for a won dungeon. Start collects per-hero XP results, soft and
 * hard totals, loot items, currencies and event points into a shared DungeonReward. It also
 * credits the player, logs analytics, advances tutorial and map state, reports achievements and
 * saves everything. DungeonAction_OutroShowDialog later reads the same DungeonReward object to
 * fill the win dialog.
 */
using Zenmetor.RuntimeDataProtection;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Filled by DungeonAction_OutroReward and read by the win dialog step. It starts empty when
/// DungeonAction_ProcessOutroStage creates it.
/// </summary>
public class DungeonReward
{
    /// <summary>
    /// Keyed by hero slot.
    /// </summary>
    public Dictionary<int, HeroBattleResult> heroesResults;
    /// <summary>
    /// Currency id to amount as shown in the dialog; it holds general, reagent, event and
    /// event-point amounts.
    /// </summary>
    public Dictionary<string, int> currencyReward;
    public Encrypted<int> totalSoft;
    public Encrypted<int> totalHard;
    public List<string> lootItems;
}

public class DungeonAction_OutroReward : GameAction
{
    private DungeonContext ctx;
    private DungeonReward _reward;

    public DungeonAction_OutroReward(DungeonContext ctx, DungeonReward reward)
    {
        this.ctx = ctx;
        _reward = reward;
    }

    /// <summary>
    /// Sorts each collected currency into one of three buckets: non-runic CurrencyRef as reagents,
    /// EventCurrencyRef as event currency, and all others as general. Postponed currencies are only
    /// added to the postponed list for the event difficulty; they are neither credited nor shown.
    /// </summary>
    private void AddCurrencies(DungeonStatisticsResolver statistics, Dictionary<string, int> currencyReward, Dictionary<string, int> reagentCurrencyReward, Dictionary<string, int> eventCurrencyReward)
    {
        foreach (var lootCurrency in statistics.lootCurrencies)
        {
            if (lootCurrency.postponed)
            {
                PlayerData.PostponedRewards rewards = ctx.app.coreCtx.player.GetPostponedRewards()[ctx.eventDifficulty];
                rewards.list.Add(new App.IdAmountPair(lootCurrency.currency.refId, (int)lootCurrency.currency.amount));
            }
            else
            {
                var currency = lootCurrency.currency;

                Dictionary<string, int> target = null;
                if (currency.GetReference() is CurrencyRef && (currency.GetReference() as CurrencyRef).runic == 0)
                {
                    target = reagentCurrencyReward;
                }
                else if (currency.GetReference() is EventCurrencyRef)
                {
                    target = eventCurrencyReward;
                }
                else
                {
                    target = currencyReward;
                }

                ctx.app.coreCtx.player.AddCurrency(currency);
                // Sums repeated pickups of the same currency. For example, 5 and then 3 of one id
                // gives 8.
                if (target.ContainsKey(currency.refId))
                {
                    target[currency.refId] += (int)currency.amount;
                }
                else
                {
                    target.Add(currency.refId, (int)currency.amount);
                }
            }
        }

        int amount = 0;
        // Rune and evolution faucets are logged before the buckets are merged, so only
        // general-bucket amounts count.
        if (currencyReward.TryGetValue("currency_rune", out amount))
        {
            GameAnalytics.Log_CURRENCY_FAUCET(GameAnalytics.FAUCET.Dungeon, GameAnalytics.MONEY.RUNE, amount, ctx.currentBattle.battleId);
        }

        if (currencyReward.TryGetValue("currency_evolution", out amount))
        {
            GameAnalytics.Log_CURRENCY_FAUCET(GameAnalytics.FAUCET.Dungeon, GameAnalytics.MONEY.SHARDS, amount, ctx.currentBattle.battleId);
        }

        foreach (var item in reagentCurrencyReward)
        {
            // Reagent totals are copied into the dialog dictionary, overwriting any entry with the
            // same key.
            currencyReward[item.Key] = item.Value;
        }

        foreach (var item in eventCurrencyReward)
        {
            // Each event currency is logged and then also shown in the dialog dictionary.
            GameAnalytics.Log_EVENT_CURRENCY_EARNED(ctx.app.coreCtx, item.Key, item.Value);
            currencyReward[item.Key] = item.Value;
        }
    }

    /// <summary>
    /// Records XP before and after for each hero actor. Then it adds a zero-XP "dead" entry for
    /// each party hero in slots -1 to -4 that had no actor.
    /// </summary>
    private void AddHeroBattleResults(DungeonStatisticsResolver statistics)
    {
        ActorsResolver actorsResolver = ctx.processes.Get<ActorsResolver>();
        ActorsSpawner actorsSpawner = ctx.processes.Get<ActorsSpawner>();
        IList<Actor> allHeroes = actorsResolver.allHeroes;


        Dictionary<int, HeroBattleResult> heroesResults = new Dictionary<int, HeroBattleResult>();
        _reward.heroesResults = heroesResults;

        foreach (Actor actor in allHeroes)
        {
            Hero heroData = actorsResolver.FindHeroByActor(actor);
            bool byPreview = false;

            // A hero that is not in the roster is matched to the preview hero by reference id. The
            // preview hero gets a result but no XP.
            if (heroData == null && actorsSpawner.previewHero != null &&
                actorsSpawner.previewHero.refId == actor.GetState().reference.id)
            {
                heroData = actorsSpawner.previewHero;
                byPreview = true;
            }

            if (heroData != null)
            {
                HeroBattleResult result = new HeroBattleResult();
                result.oldNextLevelDeltaXP = heroData.GetNextLvlXP();
                // True when the hero's level has reached the count of level references.
                result.oldMaximumLevel = heroData.level >= Reference.cache.heroLevelRefs.Count;
                result.oldTrainingState = heroData.training;
                result.oldDeltaXP = (int)heroData.deltaXp;
                result.oldLevel = heroData.level;
                result.dead = false;
                if (!byPreview)
                {
                    // The old values are read before AddXp, so the old and new fields show the
                    // change.
                    int xp = statistics.GetXp(heroData.refId);
                    result.receivedXP = xp;
                    heroData.AddXp(xp);
                }
                result.newDeltaXP = (int)heroData.deltaXp;
                result.newTrainingState = heroData.training;
                result.hero = heroData;
                heroesResults[heroData.slot] = result;
            }
        }

        // The preview hero is added to the party list so it cannot be marked dead.
        List<Hero> heroes = new List<Hero>(ctx.app.coreCtx.heroesInParty.Get());
        ctx.processes.Get<ActorsSpawner>().TryAddPreviewHero(heroes);
        var heroesDictionary = ctx.app.coreCtx.GetHeroesSlotDictionary(heroes);
        // Only slots -1 to -4 are checked, counting down.
        for (int slot = -1; slot >= -4; slot--)
        {
            if (heroesDictionary.ContainsKey(slot))
            {
                Hero hero = heroesDictionary[slot];
                // Heroes that already have a result from the actor pass are left as they are.
                if (!heroesResults.ContainsKey(hero.slot))
                {
                    var result = new HeroBattleResult();
                    result.oldNextLevelDeltaXP = hero.GetNextLvlXP();
                    result.oldMaximumLevel = hero.level >= Reference.cache.heroLevelRefs.Count;
                    result.oldTrainingState = hero.training;
                    result.newTrainingState = hero.training;
                    result.oldDeltaXP = (int)hero.deltaXp;
                    result.newDeltaXP = (int)hero.deltaXp;
                    result.oldLevel = hero.level;
                    result.receivedXP = 0;
                    result.dead = true;
                    result.hero = hero;
                    heroesResults[hero.slot] = result;
                }
            }
        }
    }

    /// <summary>
    /// Grants event points for event battles, minus a time penalty and no lower than a minimum
    /// percentage. For example, with a max of 1000, a penalty of 2 per second and 120 s, the result
    /// is 1000 - 240 = 760. With a minimum of 30%, any result under ceil(300) = 300 is raised to
    /// 300.
    /// </summary>
    private void AddEventPoints(DungeonStatisticsResolver statistics, Dictionary<string, int> currencyReward)
    {
        if (ctx.isEventBattle && ctx.app.coreCtx.gameEventManager.currentEvent != null)
        {
            var eventConf = ctx.app.conf.events.eventTypes.Find(conf => conf.type == ctx.app.coreCtx.gameEventManager.currentEvent.type);
            // Without a config for the current event type, no points are given.
            if (eventConf != null)
            {
                int timeInSeconds = statistics.GetTimeInSeconds();
                int addEventPoints = ctx.currentBattle.battleRef.maxEventPoints
                    - Mathf.FloorToInt(eventConf.penaltyPointsPerSec * timeInSeconds);
                int minEventPoints = Mathf.CeilToInt(ctx.currentBattle.battleRef.maxEventPoints * eventConf.minPointsPercent / 100.0f);
                if (addEventPoints < minEventPoints)
                {
                    addEventPoints = minEventPoints;
                }
                // Zero points are neither credited nor shown.
                if (addEventPoints != 0)
                {
                    ctx.app.coreCtx.player.AddCurrency(addEventPoints, eventConf.currencyPointId);
                    // Points are always credited, but they appear in the dialog only when
                    // challenges are supported.
                    if (ctx.app.socialHandler.ChallengesSupported(ctx.app))
                    {
                        currencyReward[eventConf.currencyPointId] = addEventPoints;
                    }
                }
            }
        }
    }

    public override void Start()
    {
        base.Start();

        // Outside the dungeon tutorial stage, the tutorial core is changed before any reward is
        // granted.
        if (ctx.app.coreCtx.isTutorial && ctx.app.coreCtx.tutorial.stage != Tutorial.Stage.STAGE_4_DUNGEON)
        {
            ctx.app.coreCtx.tutorial.ChangeCore(ctx.app.coreCtx);
        }

        DungeonStatisticsResolver statistics = ctx.processes.Get<DungeonStatisticsResolver>();

        AddHeroBattleResults(statistics);

        // Float totals are rounded up. For example, 12.1 soft becomes 13.
        _reward.totalSoft = Mathf.CeilToInt(statistics.generalSoftInDungeon);
        _reward.totalHard =  Mathf.CeilToInt(statistics.generalHardInDungeon);

        // Soft is added to the player directly, while hard currency goes through GWalletHelper.
        ctx.app.coreCtx.player.soft += _reward.totalSoft;

        GWalletHelper.AddCurrency(_reward.totalHard, "CREDIT_IN_GAME_AWARD", "Dungeon Action Complete");

        _reward.lootItems = new List<string>();

        statistics.lootItems.ForEach(delegate(DungeonLoot.IItem loot)
        {
            // Postponed items are stored for the event difficulty, are not added to the inventory
            // and are left out of lootItems.
            if (loot.postponed)
            {
                PlayerData.PostponedRewards rewards = ctx.app.coreCtx.player.GetPostponedRewards()[ctx.eventDifficulty];
                rewards.list.Add(new App.IdAmountPair(loot.iitemRef.GetId()));
            }
            else
            {
                ctx.app.coreCtx.AddItemToInventory(loot.iitemRef.GetId(), "Loot", true);
                _reward.lootItems.Add(loot.iitemRef.GetId());
            }
        });
        // For event battles where loot cannot be postponed, the current loot table reward is saved
        // as postponed.
        if (!ctx.possibleLootPosponed && ctx.isEventBattle)
        {
            ctx.app.coreCtx.player.PostponedRewardsToSave(ctx.eventDifficulty, ctx.processes.Get<DungeonLootResolver>().currentLootTableRewardRef);

        }

        _reward.currencyReward = new Dictionary<string, int>();
        Dictionary<string, int> eventCurrencyReward = new Dictionary<string, int>();
        Dictionary<string, int> reagentCurrencyReward = new Dictionary<string, int>();

        AddCurrencies(statistics, _reward.currencyReward, reagentCurrencyReward, eventCurrencyReward);
        AddEventPoints(statistics, _reward.currencyReward);

        // Runs after AddCurrencies, so the reagent dictionary it receives is filled.
        GameAnalytics.Log_DUNGEON_CONQUERED(ctx, reagentCurrencyReward, _reward);

        if (ctx.app.coreCtx.isTutorial)
        {
            ctx.app.coreCtx.tutorial.CompleteStage();
        }

        // The map is told of the win before achievements are reported and before the save.
        ctx.app.mapCtx.DungeonFinished(ctx.GetDungeonOutput(BattleResult.Win));

        // achievements
        CheckAchievements(statistics, _reward.totalSoft, _reward.totalHard);

        ctx.app.uiCtx.ResetFeaturedItem();
        // Saves once, after every reward and counter change above.
        ctx.app.SaveAll();

        Finish();
    }


    /// <summary>
    /// Reports win, kill, money and streak achievements. Nothing is reported during the tutorial.
    /// </summary>
    private void CheckAchievements(DungeonStatisticsResolver statistics, int totalSoft, int totalHard)
    {
        if (!ctx.app.coreCtx.isTutorial)
        {
            ctx.app.coreCtx.analytics.winAmountInRow++;
            // A win increments the win streak and resets the loss streak.
            ctx.app.coreCtx.analytics.loseAmountInRow = 0;
            ctx.app.socialHandler.ReportWinBattles(1);

            ctx.app.socialHandler.ReportKilledMonsters(statistics.amountKilledMonstersInDungeon);
            ctx.app.socialHandler.ReportCollectMoney("soft", totalSoft);
            ctx.app.socialHandler.ReportCollectMoney("hard", totalHard);
            ctx.app.socialHandler.ReportWinInRow(ctx.app.coreCtx.analytics.winAmountInRow);

            if (statistics.IsAllBagsInTransitionWasCollect())
                ctx.app.socialHandler.ReportCollectAllBags(1);

            // The brute-force achievement counts only if no ability was used.
            if (!statistics.IsAnyAbilityUsed())
            {
                ctx.app.socialHandler.ReportBruteForce(1);
            }
        }
    }
}

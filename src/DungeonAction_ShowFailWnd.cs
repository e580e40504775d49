/*
 * Shows the defeat dialog when started. The failure is logged, then currency from dungeon loot and
 * from the battle's loot config is totalled per currency id. Each party hero in slots -1 to -4
 * gets a dead result with no XP gained. Non-postponed loot item ids are listed, and the last
 * combat's soft and hard reward is added to the totals. The player's choice finishes the action,
 * then retreats, restarts, revives or opens the inventory.
 */
using System.Collections.Generic;

public class DungeonAction_ShowFailWnd : GameAction
{
	private DungeonContext ctx;

	public DungeonAction_ShowFailWnd(DungeonContext ctx)
	{
		this.ctx = ctx;
	}

	public override void Start()
	{
		base.Start();
		GameAnalytics.Log_DUNGEON_FAILED(ctx);
		DungeonStatisticsResolver statistics = ctx.processes.Get<DungeonStatisticsResolver>();
		DungeonLootResolver.Reward reward = ctx.processes.Get<DungeonLootResolver>().GetRewardForCombat(ctx.processes.Get<DungeonStagesResolver>().GetLastCombat());
		Dictionary<string, int> currencyReward = new Dictionary<string, int>();
		// Amounts for the same currency id are summed after truncation to int; for example, loot
		// entries of 5 and 3 for one id give 8.
		foreach (DungeonLoot.Currency lootCurrency in statistics.lootCurrencies)
		{
			PlayerData.Currency currency = lootCurrency.currency;
			if (currencyReward.ContainsKey(currency.refId))
			{
				currencyReward[currency.refId] += (int)currency.amount;
			}
			else
			{
				currencyReward.Add(currency.refId, (int)currency.amount);
			}
		}
		// Event currencies from the battle's loot config merge into the same map, so an id present
		// in both sources gets their sum.
		ctx.currentBattle.battleRef.lootConf.lootCurrencies.ForEach(delegate(PlayerData.Currency eventCur)
		{
			if (currencyReward.ContainsKey(eventCur.refId))
			{
				currencyReward[eventCur.refId] += (int)eventCur.amount;
			}
			else
			{
				currencyReward[eventCur.refId] = (int)eventCur.amount;
			}
		});
		Dictionary<int, HeroBattleResult> heroBattleResults = new Dictionary<int, HeroBattleResult>();
		List<Hero> heroes = new List<Hero>(ctx.app.coreCtx.heroesInParty.Get());
		ctx.processes.Get<ActorsSpawner>().TryAddPreviewHero(heroes);
		Dictionary<int, Hero> slots = ctx.app.coreCtx.GetHeroesSlotDictionary(heroes);
		// Walks slots -1 down to -4 and skips any slot with no hero. The list may include a
		// preview hero added by TryAddPreviewHero.
		for (int slot = -1; slot >= -4; slot--)
		{
			if (!slots.ContainsKey(slot))
			{
				continue;
			}
			Hero hero = slots[slot];
			HeroBattleResult result = new HeroBattleResult();
			result.oldNextLevelDeltaXP = hero.GetNextLvlXP();
			// True once the hero's level is at or above the number of level references.
			result.oldMaximumLevel = hero.level >= Reference.cache.heroLevelRefs.Count;
			result.oldTrainingState = hero.training;
			result.newTrainingState = hero.training;
			result.oldDeltaXP = (int)hero.deltaXp;
			result.newDeltaXP = (int)hero.deltaXp;
			result.oldLevel = hero.level;
			result.receivedXP = 0f;
			// Old and new values are equal and received XP is 0, so the dialog shows no progress
			// for a loss.
			result.dead = true;
			result.hero = hero;
			heroBattleResults[slot] = result;
		}
		List<string> lootItems = new List<string>();
		statistics.lootItems.ForEach(delegate(DungeonLoot.IItem loot)
		{
			if (!loot.postponed)
			{
				lootItems.Add(loot.iitemRef.GetId());
			}
		});
		WinLoseDialog.ShowDialog(ctx.app.coreCtx, ctx.isInMission, ctx.processes.Get<DungeonStagesResolver>().GetProgress(), heroBattleResults, lootItems, currencyReward, statistics.GetSoftReward() + (int)reward.soft, statistics.GetHardReward() + (int)reward.hard, delegate(WinLoseDialog.Result result)
		{
			switch (result)
			{
			case WinLoseDialog.Result.Revive:
				Handle_Revive();
				break;
			case WinLoseDialog.Result.Restart:
				Handle_Restart();
				break;
			case WinLoseDialog.Result.Close:
				Handle_DialogClosed();
				break;
			// BackToMap is handled exactly like Close: finish, then retreat.
			case WinLoseDialog.Result.BackToMap:
				Handle_DialogClosed();
				break;
			case WinLoseDialog.Result.GoToInventory:
				Handle_Inventory();
				break;
			}
		});
		SoundManager.PlaySound("Defeat");
	}

	private void Handle_DialogClosed()
	{
		Finish();
		ctx.Retreat();
	}

	private void Handle_Restart()
	{
		Finish();
		ctx.Restart();
	}

	private void Handle_Revive()
	{
		Finish();
		ctx.processes.Get<DungeonEventsResolver>().StartRessurect();
		ctx.app.soundManager.PlayMusicByID("BattleMusic");
	}

	private void Handle_Inventory()
	{
		Finish();
		// Retreat preparation runs before switching to the inventory screen.
		ctx.RetreatPreparation();
		ctx.app.SwitchToInventoryScreenFromDungeon();
	}
}

/*
 * Drops the last combat's reward as loot and waits for it to be collected. Unless forceLoot is
 * set, soft money is split into random heaps, and hard money, items and currencies each become a
 * spawn action with a staggered delay; all of these run inside one ActionAccord. It then waits for
 * whichever comes first: all loot picked up, or a timeout that blinks the loot and gathers the
 * rest. Input is unlocked at start and locked again on finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_Loot : ActionSequence
{
	private DungeonContext _ctx;
	private bool _forceLoot;
	

	public DungeonAction_Loot(DungeonContext ctx, bool forceLoot)
	{
		_ctx = ctx;
		_forceLoot = forceLoot;
	}

	public override void Start()
	{
		OnFinish += Handle_Finish;
		_ctx.processes.Get<TransitionInputResolver>().UnlockInput();

		var lootResolver = _ctx.processes.Get<DungeonLootResolver>();

		var cmds = new List<GameAction>();

		var LOOT_DELAY = App.Conf().loot.delayBetweenLootSec;
		// Starting one step below zero makes the first "delay += LOOT_DELAY" yield 0. With a step
		// of 0.5, the spawns get delays of 0, 0.5 and 1.0 seconds, and number gives each one its
		// index.
		var delay = -LOOT_DELAY;

		var reward = lootResolver.GetRewardForCombat(_ctx.processes.Get<DungeonStagesResolver>().GetLastCombat());
		int number = 0;

		int soft = (int)reward.soft;
		if(0 < soft)
		{
			if(_forceLoot)
			{
				lootResolver.CollectLootSoft(soft);
			}
			else
			{
				// Random.Range with int arguments excludes its upper bound, so the +1 lets
				// maxAmountSoftHeaps itself be picked.
				var lootHeaps = RandomUtils.Divide(soft, UnityEngine.Random.Range(App.Conf().loot.minAmountSoftHeaps, App.Conf().loot.maxAmountSoftHeaps+1));
				lootHeaps.ForEach ( (a) => 
					{
						cmds.Add(new DungeonAction_SpawnLoot(_ctx, lootResolver.AddMoneyLoot(a, false, "soft"), delay += LOOT_DELAY, number++));
					});
			}
		}

		int hard = (int)reward.hard;
		if(0 < hard)
		{
			if ( _forceLoot )
			{
				lootResolver.CollectLootHard( hard );
			}
			else
			{
				cmds.Add(new DungeonAction_SpawnLoot(_ctx, lootResolver.AddMoneyLoot(hard, false, "hard"), delay += LOOT_DELAY, number++));
			}
		}

		if ( null != reward.items)
		{
			reward.items.ForEach( (iitemLoot) =>
			{
				// Forced or postponed items skip the spawn and are collected directly, so they use
				// up no delay and no index.
				if ( _forceLoot || iitemLoot.postponed )
				{
					lootResolver.CollectLootItem( iitemLoot );	
				}
				else
				{
					var shouldCollectItem = iitemLoot.iitemRef.IsRunic() || 0 < (int)iitemLoot.iitemRef.GetItemRef().rarity;

					cmds.Add( new DungeonAction_SpawnLoot( _ctx, lootResolver.AddItemLoot( iitemLoot,  shouldCollectItem, false ), delay += LOOT_DELAY, number++ ));
				}
					
			});
		}

		if (reward.currencies != null)
		{
			reward.currencies.ForEach( (c) =>
			{
				if ( _forceLoot || c.postponed)
				{
					lootResolver.CollectLootCurrency( c );	
				}
				else
				{
					cmds.Add( new DungeonAction_SpawnLoot( _ctx, lootResolver.AddCurrencyLoot( c, false ), delay += LOOT_DELAY, number++ ));
				}
			});
		}

        // With nothing to spawn, as with forceLoot or an empty reward, the sequence starts and
        // finishes at once.
        if (cmds.Count == 0)
        {
			base.Start();
            this.Finish();
            return;
        }

		Add(new ActionAccord(cmds));

		//Блинкаем после ожидания
		var collectionTimeout = new ActionSequence();
		// The two delays add up to delayForCollectionSec, so blinking fills its last
		// blinkingDuration seconds. For example, 10 and 2 give an 8-second wait, the blink, then 2
		// more seconds.
		collectionTimeout.Add(new ActionDelaySec(App.Conf().loot.delayForCollectionSec - App.Conf().loot.blinkingDuration));
		collectionTimeout.Add(new DungeonAction_BlinkLoot(_ctx));
		collectionTimeout.Add(new ActionDelaySec(App.Conf().loot.blinkingDuration));
		collectionTimeout.Add(new ActionCall(() => lootResolver.GetAllRestLoot()));

		//ожидаем пока лут остануться
		var waitFirst = new ActionWaitFirst();
		waitFirst.Add( new DungeonAction_CheckAmountLoot( _ctx ));
		waitFirst.Add(collectionTimeout);

		Add(waitFirst);

		base.Start();
	}

	protected override void Release()
	{
		OnFinish -= Handle_Finish;
		base.Release();
	}

	private void Handle_Finish(GameAction cmd)
	{
		_ctx.processes.Get<TransitionInputResolver>().LockInput();
	}
}

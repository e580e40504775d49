/*
 * Describes one box reward and grants or takes back rewards. GiveReward hands out the reward
 * according to its type and returns a Reward record of what was granted; RobReward takes that
 * record and undoes the grant. Both flag core data for saving.
 */
using Zenmetor.Localization;
public class RewardRef : ReferenceItem
{
	public enum RewardType
	{
		ITEM,
		CURRENCY,
		MONEY,
		HERO_PACK
	}
	/// <summary>
	/// Record of a granted reward, which RobReward relies on to reverse the grant, so it should
	/// come from GiveReward.
	/// </summary>
	public struct Reward
	{
		public RewardRef.RewardType type;
		public object reward;
		public int amount;
	}
	public string nameId;
	public RewardRef.RewardType type;
	public string rewardId;
	public int amount;
	public string boxId;
	public float probability;
	public float specialProbability;
	public int tryNumber;
	public bool preview;
	public RewardRef(string id) : base(id)
	{
	}
	public string name
	{
		get
		{
			return Strings.GetString(this.nameId);
		}
		private set
		{
		}
	}
	public static RewardRef.Reward GiveReward(App app, RewardRef rewardRef)
	{
		RewardRef.Reward result = default(RewardRef.Reward);
		result.type = rewardRef.type;
		result.amount = rewardRef.amount;
		result.reward = null;
		switch (rewardRef.type)
		{
		case RewardRef.RewardType.ITEM:
		{
			// Keeps the created item instance so RobReward can remove exactly that entity, then
			// refreshes the inventory counters if that screen exists.
			result.reward = app.coreCtx.AddItemToInventory(rewardRef.rewardId, "Box", true);
			UIScreen uIScreen = app.uiCtx.GetScreen("Inventory");
			if (uIScreen is InventoryScreen)
			{
				(uIScreen as InventoryScreen).UpdateItemsCounters();
			}
			break;
		}
		case RewardRef.RewardType.CURRENCY:
			app.coreCtx.AddCurrencyWithAnalytics(rewardRef.amount, rewardRef.rewardId, GameAnalytics.FAUCET.MysteryBox, rewardRef.boxId);
			result.reward = rewardRef.rewardId;
			break;
		case RewardRef.RewardType.MONEY:
			// The id "hard" goes to the wallet helper, and any other id goes to player money; any
			// id other than "hard" is recorded as "soft".
			if (rewardRef.rewardId == "hard")
			{
				GWalletHelper.AddCurrency(rewardRef.amount, "CREDIT_IN_GAME_AWARD", "Mystery box Reward");
			}
			else
			{
				app.coreCtx.player.AddMoney(rewardRef.rewardId, rewardRef.amount);
			}
			result.reward = ((!(rewardRef.rewardId == "hard")) ? "soft" : "hard");
			GameAnalytics.Log_CURRENCY_FAUCET(GameAnalytics.FAUCET.MysteryBox, rewardRef.rewardId, rewardRef.amount, rewardRef.boxId);
			break;
		case RewardRef.RewardType.HERO_PACK:
			// Stores the hero that AddHero returns, which RobReward removes later.
			result.reward = app.coreCtx.AddHero(Reference.Get<HeroPackRef>(rewardRef.rewardId), true);
			break;
		}
		app.saveFlags.Set(SaveManager.SaveType.Core);
		return result;
	}
	public static void RobReward(App app, RewardRef.Reward reward, BoxRef boxRef)
	{
		switch (reward.type)
		{
		case RewardRef.RewardType.ITEM:
		{
			// An item reward can be either a plain Item or a RunicItem, and each is removed
			// through its own entity type.
			if (reward.reward is Item)
			{
				app.coreCtx.entities.Remove<Item>(reward.reward as Item);
			}
			else if (reward.reward is RunicItem)
			{
				app.coreCtx.entities.Remove<RunicItem>(reward.reward as RunicItem);
			}
			UIScreen uIScreen = app.uiCtx.GetScreen("Inventory");
			if (uIScreen is InventoryScreen)
			{
				(uIScreen as InventoryScreen).UpdateItemsCounters();
			}
			break;
		}
		case RewardRef.RewardType.CURRENCY:
			app.coreCtx.RemoveCurrencyWithAnalytics(-reward.amount, reward.reward as string, GameAnalytics.SINK.MysteryBoxReroll, boxRef.id);
			break;
		case RewardRef.RewardType.MONEY:
		{
			string moneyId = reward.reward as string;
			if (moneyId == "hard")
			{
				GWalletHelper.SubtractCurrency(reward.amount, "DEBIT_IN_APP_PURCHASE", "Rob Reward");
			}
			else
			{
				app.coreCtx.player.AddMoney(reward.reward as string, -reward.amount);
			}
			GameAnalytics.Log_CURRENCY_SINK(GameAnalytics.SINK.MysteryBoxReroll, reward.reward as string, reward.amount, boxRef.id);
			break;
		}
		case RewardRef.RewardType.HERO_PACK:
		{
			Hero hero = reward.reward as Hero;
			// Items worn by the hero, matched by ownerId against the hero's refId, are removed
			// together with the hero.
			foreach (Item current in app.coreCtx.itemsPutOn)
			{
				if (current.ownerId == hero.refId)
				{
					app.coreCtx.entities.Remove<Item>(current);
				}
			}
			app.coreCtx.entities.Remove<Hero>(hero);
			break;
		}
		}
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}
}

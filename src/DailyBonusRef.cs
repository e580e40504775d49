/// <summary>
/// The daily bonus of one day of play in a row: what it gives (money, a box, a currency, a hero
/// pack or an item), how much, and the kind shown on its tile ("epic", "legendary" or none).
/// </summary>
public class DailyBonusRef : ReferenceItem
{
	/// <summary>
	/// Day of play in a row the bonus is given on, from 1.
	/// </summary>
	public int day;
	public DailyBonusReward.Type type;
	/// <summary>
	/// Id of the box, currency, hero pack or item; unused for money.
	/// </summary>
	public string rewardId;
	public int amount;
	public string itemKind;

	public DailyBonusRef(string id) : base(id)
	{
	}

	/// <summary>
	/// The bonus as the daily bonus dialogs show it.
	/// </summary>
	public DailyBonusReward GetReward()
	{
		DailyBonusReward reward = new DailyBonusReward();
		reward.type = type;
		reward.id = rewardId;
		reward.amount = amount;
		reward.itemKind = itemKind;
		return reward;
	}
}

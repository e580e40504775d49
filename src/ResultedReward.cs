/// <summary>
/// One reward a box gave: the reward record drawn and what was granted for it, so that a reroll
/// can take it back.
/// </summary>
public class ResultedReward
{
	public RewardRef rewardRef;
	public RewardRef.Reward reward;
}

using UnityEngine;

/// <summary>
/// Bonus reward of a mystery box for a number of purchases, with how many purchases are left.
/// </summary>
public class BonusDialogElement : MonoBehaviour
{
    private ReferenceView _rewardView;

    /// <summary>
    /// Shows the bonus reward, given how many boxes were bought so far.
    /// </summary>
    public void SetContent(RewardRef rewardRef, int purchaseCount, CoreContext core)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The tile of the reward, made by SetContent.
    /// </summary>
    public ReferenceView GetRewardView()
    {
        return _rewardView;
    }
}

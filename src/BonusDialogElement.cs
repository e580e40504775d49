using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Bonus reward of a mystery box for a number of purchases, with how many purchases are left.
/// </summary>
public class BonusDialogElement : MonoBehaviour
{
    /// <summary>
    /// Where the reward's tile goes.
    /// </summary>
    public Transform rewardViewPlaceholder;
    public SpriteText purchasesLeftText;
    /// <summary>
    /// Shown once the bonus has been given.
    /// </summary>
    public GameObject receivedMark;

    private ReferenceView _rewardView;

    /// <summary>
    /// Shows the bonus reward, given how many boxes were bought so far. The bonus comes with the
    /// purchase of its try number.
    /// </summary>
    public void SetContent(RewardRef rewardRef, int purchaseCount, CoreContext core)
    {
        _rewardView = ReferenceView.Create(rewardRef, rewardViewPlaceholder);
        _rewardView.selected = false;

        int purchasesLeft = rewardRef.tryNumber - purchaseCount;
        UnityUtils.SetVisible(receivedMark, purchasesLeft <= 0);
        purchasesLeftText.Text = purchasesLeft > 0 ? Strings.GetStringFormat("IDS_BOX_BONUS_PURCHASES_LEFT", purchasesLeft) : string.Empty;
    }

    /// <summary>
    /// The tile of the reward, made by SetContent.
    /// </summary>
    public ReferenceView GetRewardView()
    {
        return _rewardView;
    }
}

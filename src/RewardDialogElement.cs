using UnityEngine;

/// <summary>
/// Preview of a mystery box's reward: a box with its contents, or one reward with its name.
/// </summary>
public class RewardDialogElement : MonoBehaviour
{
    /// <summary>
    /// Where the tile of the box or the reward goes.
    /// </summary>
    public Transform viewPlaceholder;
    public SpriteText nameText;
    /// <summary>
    /// What the box holds: the names of its rewards; empty for a single reward.
    /// </summary>
    public SpriteText contentsText;

    private ReferenceView _view;

    public void SetContent(MetaBox metaBox)
    {
        ShowView(ReferenceView.Create(metaBox.boxRef, viewPlaceholder));
        nameText.Text = metaBox.boxRef.name;

        string contents = string.Empty;
        foreach (RewardRef rewardRef in metaBox.boxRef.randomRewards)
        {
            contents += (contents.Length > 0 ? ", " : string.Empty) + rewardRef.name;
        }
        contentsText.Text = contents;
    }

    /// <summary>
    /// The reward's item, currency, money or hero pack with its amount.
    /// </summary>
    public void SetContent(RewardRef rewardRef, CoreContext core)
    {
        ReferenceView view;
        switch (rewardRef.type)
        {
        case RewardRef.RewardType.ITEM:
            view = ReferenceView.CreateItem(Reference.FindIItemRef(rewardRef.rewardId), viewPlaceholder, core);
            break;
        case RewardRef.RewardType.CURRENCY:
            view = ReferenceView.Create(viewPlaceholder);
            view.SetReference(Reference.Get<BaseCurrencyRef>(rewardRef.rewardId), rewardRef.amount);
            break;
        case RewardRef.RewardType.MONEY:
            view = ReferenceView.CreateMoney(rewardRef.rewardId == "hard", rewardRef.amount, viewPlaceholder);
            break;
        default:
            view = ReferenceView.Create(Reference.Get<HeroPackRef>(rewardRef.rewardId), viewPlaceholder);
            break;
        }
        ShowView(view);
        nameText.Text = rewardRef.name;
        contentsText.Text = string.Empty;
    }

    /// <summary>
    /// The new tile takes the place of the one shown before.
    /// </summary>
    private void ShowView(ReferenceView view)
    {
        if (_view != null)
        {
            Destroy(_view.gameObject);
        }
        _view = view;
        _view.transform.localPosition = Vector3.zero;
    }
}

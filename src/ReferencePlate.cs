using UnityEngine;

/// <summary>
/// Larger preview plate of one reference: its picture, name and amount.
/// </summary>
public class ReferencePlate : MonoBehaviour
{
    /// <summary>
    /// Where the reference's tile (its picture and amount) goes.
    /// </summary>
    public Transform viewPlaceholder;
    public SpriteText nameText;

    private ReferenceView _view;

    public void SetReference(ReferenceItem reference)
    {
        SetReference(reference, 0);
    }

    /// <summary>
    /// A box's reward shows what it gives (item, currency, money or hero pack) with the reward's
    /// amount; any other reference (item, currency, box, hero pack) shows itself with the amount.
    /// </summary>
    public void SetReference(ReferenceItem reference, int amount)
    {
        if (_view != null)
        {
            Destroy(_view.gameObject);
        }

        RewardRef rewardRef = reference as RewardRef;
        if (rewardRef != null)
        {
            switch (rewardRef.type)
            {
            case RewardRef.RewardType.ITEM:
                _view = ReferenceView.CreateItem(Reference.FindIItemRef(rewardRef.rewardId), viewPlaceholder);
                break;
            case RewardRef.RewardType.CURRENCY:
                _view = ReferenceView.Create(viewPlaceholder);
                _view.SetReference(Reference.Get<BaseCurrencyRef>(rewardRef.rewardId), rewardRef.amount);
                break;
            case RewardRef.RewardType.MONEY:
                _view = ReferenceView.CreateMoney(rewardRef.rewardId == "hard", rewardRef.amount, viewPlaceholder);
                break;
            default:
                _view = ReferenceView.Create(Reference.Get<HeroPackRef>(rewardRef.rewardId), viewPlaceholder);
                break;
            }
            nameText.Text = rewardRef.name;
            return;
        }

        _view = ReferenceView.Create(viewPlaceholder);
        _view.SetReference(reference, amount);
        if (reference is IItemRef)
        {
            nameText.Text = (reference as IItemRef).GetItemRef().name;
        }
        else if (reference is BaseCurrencyRef)
        {
            nameText.Text = (reference as BaseCurrencyRef).name;
        }
        else if (reference is HeroPackRef)
        {
            nameText.Text = Reference.Get<ClassHeroRef>((reference as HeroPackRef).heroRef).name;
        }
        else if (reference is BoxRef)
        {
            nameText.Text = (reference as BoxRef).name;
        }
        else
        {
            nameText.Text = string.Empty;
        }
    }
}

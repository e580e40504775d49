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
    /// A box's reward and an event store's offer show what they give with its amount; any other
    /// reference (item, currency, box, hero pack) shows itself with the amount.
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

        // An event store's offer shows what it gives, with its amount.
        EventRewardRef eventReward = reference as EventRewardRef;
        if (eventReward != null)
        {
            switch (eventReward.type)
            {
            case EventRewardRef.Type.ITEM:
                SetReference(Reference.FindIItemRef(eventReward.rewardId) as ReferenceItem, 0);
                break;
            case EventRewardRef.Type.REAGENT:
                SetReference(Reference.Get<BaseCurrencyRef>(eventReward.rewardId), eventReward.amount);
                break;
            case EventRewardRef.Type.MONEY:
                // The "hard" money is gems, any other is coins.
                bool hard = eventReward.rewardId == "hard";
                _view = ReferenceView.CreateMoney(hard, eventReward.amount, viewPlaceholder);
                nameText.Text = Zenmetor.Localization.Strings.GetString(hard ? "Gems" : "Coins");
                break;
            case EventRewardRef.Type.BOX:
                SetReference(Reference.Get<BoxRef>(eventReward.rewardId), 0);
                break;
            case EventRewardRef.Type.HERO:
                SetReference(Reference.Get<HeroPackRef>(eventReward.rewardId), 0);
                break;
            }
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

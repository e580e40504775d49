using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Larger preview plate of one reference: its picture, name and amount. An event shop offer or
/// a box reward shows what it gives.
/// </summary>
public class ReferencePlate : MonoBehaviour
{
    public Transform viewPlace;
    public SpriteText nameText;

    private ReferenceView _view;

    public void SetReference(ReferenceItem reference)
    {
        SetReference(reference, 0);
    }

    public void SetReference(ReferenceItem reference, int amount)
    {
        if (_view == null)
        {
            _view = ReferenceView.Create(viewPlace);
        }

        if (reference is EventRewardRef)
        {
            EventRewardRef offer = reference as EventRewardRef;
            switch (offer.type)
            {
                case EventRewardRef.Type.ITEM:
                    ShowItem(Reference.FindIItemRef(offer.rewardId));
                    break;
                case EventRewardRef.Type.REAGENT:
                    Show(Reference.Get<BaseCurrencyRef>(offer.rewardId), offer.amount);
                    break;
                case EventRewardRef.Type.MONEY:
                    ShowMoney(offer.rewardId, offer.amount);
                    break;
                case EventRewardRef.Type.BOX:
                    Show(Reference.Get<BoxRef>(offer.rewardId), offer.amount);
                    break;
                case EventRewardRef.Type.HERO:
                    Show(Reference.Get<HeroPackRef>(offer.rewardId), 0);
                    break;
            }
        }
        else if (reference is RewardRef)
        {
            RewardRef reward = reference as RewardRef;
            switch (reward.type)
            {
                case RewardRef.RewardType.ITEM:
                    ShowItem(Reference.FindIItemRef(reward.rewardId));
                    break;
                case RewardRef.RewardType.CURRENCY:
                    Show(Reference.Get<BaseCurrencyRef>(reward.rewardId), reward.amount);
                    break;
                case RewardRef.RewardType.MONEY:
                    ShowMoney(reward.rewardId, reward.amount);
                    break;
                case RewardRef.RewardType.HERO_PACK:
                    Show(Reference.Get<HeroPackRef>(reward.rewardId), 0);
                    break;
            }
        }
        else if (reference is IItemRef)
        {
            ShowItem(reference as IItemRef);
        }
        else
        {
            Show(reference, amount);
        }
    }

    private void ShowItem(IItemRef itemRef)
    {
        _view.SetItem(itemRef);
        nameText.Text = itemRef.GetItemRef().name;
    }

    private void ShowMoney(string money, int amount)
    {
        bool hard = money == "hard";
        _view.SetMoney(hard, amount);
        nameText.Text = Strings.GetString(hard ? "gems" : "coins");
    }

    /// <summary>
    /// A currency, box or hero pack, with the name it goes by.
    /// </summary>
    private void Show(ReferenceItem reference, int amount)
    {
        _view.SetReference(reference, amount);
        if (reference is BaseCurrencyRef)
        {
            nameText.Text = (reference as BaseCurrencyRef).name;
        }
        else if (reference is BoxRef)
        {
            nameText.Text = (reference as BoxRef).name;
        }
        else if (reference is HeroPackRef)
        {
            nameText.Text = Reference.Get<ClassHeroRef>((reference as HeroPackRef).heroRef).name;
        }
        else
        {
            nameText.Text = string.Empty;
        }
    }
}

using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Larger preview plate of one reference: its picture, name and amount.
/// </summary>
public class ReferencePlate : MonoBehaviour
{
    /// <summary>
    /// The reference's picture; its counter shows the amount.
    /// </summary>
    public ReferenceView view;
    public SpriteText nameText;

    /// <summary>
    /// An event store's offer shows what it gives, with its amount.
    /// </summary>
    public void SetReference(ReferenceItem reference)
    {
        EventRewardRef reward = reference as EventRewardRef;
        if (reward == null)
        {
            SetReference(reference, 0);
            return;
        }

        switch (reward.type)
        {
            case EventRewardRef.Type.ITEM:
                SetReference(Reference.FindIItemRef(reward.rewardId) as ReferenceItem, 0);
                break;
            case EventRewardRef.Type.REAGENT:
                SetReference(Reference.Get<BaseCurrencyRef>(reward.rewardId), reward.amount);
                break;
            case EventRewardRef.Type.MONEY:
                // The "hard" money is gems, any other is coins.
                bool hard = reward.rewardId == "hard";
                view.SetMoney(hard, reward.amount);
                nameText.Text = Strings.GetString(hard ? "Gems" : "Coins");
                break;
            case EventRewardRef.Type.BOX:
                SetReference(Reference.Get<BoxRef>(reward.rewardId), 0);
                break;
            case EventRewardRef.Type.HERO:
                SetReference(Reference.Get<HeroPackRef>(reward.rewardId), 0);
                break;
        }
    }

    /// <summary>
    /// An amount above 0 shows in the picture's counter.
    /// </summary>
    public void SetReference(ReferenceItem reference, int amount)
    {
        view.SetReference(reference, amount);
        nameText.Text = GetName(reference);
    }

    /// <summary>
    /// An item's name (a runic item's is its first state's), a currency's or box's own name, and
    /// a hero pack's hero's.
    /// </summary>
    private static string GetName(ReferenceItem reference)
    {
        if (reference is IItemRef)
        {
            return (reference as IItemRef).GetItemRef().name;
        }
        if (reference is BaseCurrencyRef)
        {
            return (reference as BaseCurrencyRef).name;
        }
        if (reference is BoxRef)
        {
            return (reference as BoxRef).name;
        }
        return Reference.Get<ClassHeroRef>((reference as HeroPackRef).heroRef).name;
    }
}

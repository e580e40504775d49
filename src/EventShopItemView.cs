using UnityEngine;

/// <summary>
/// Reward of the event shop with its price in event tokens.
/// </summary>
public class EventShopItemView : MonoBehaviour
{
    public Transform referenceViewPlace;
    public SpriteText priceText;

    private ReferenceView _referenceView;

    /// <summary>
    /// Makes the tile of the reward (its amount in the counter; the tile's reference is the
    /// reward itself) and shows its price, the amounts of its currencies.
    /// </summary>
    public void SetRewardRef(EventRewardRef rewardRef)
    {
        _referenceView = ReferenceView.Create(referenceViewPlace);
        _referenceView.SetReference(rewardRef, rewardRef.amount);

        string price = string.Empty;
        foreach (PlayerData.Currency currency in rewardRef.eventCurrencies)
        {
            price += (price.Length > 0 ? " " : string.Empty) + currency.amount;
        }
        priceText.Text = price;
    }

    /// <summary>
    /// The tile of the reward, made by SetRewardRef.
    /// </summary>
    public ReferenceView GetReferenceView()
    {
        return _referenceView;
    }
}

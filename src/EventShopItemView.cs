using UnityEngine;

/// <summary>
/// Reward of the event shop with its price in event tokens.
/// </summary>
public class EventShopItemView : MonoBehaviour
{
    private ReferenceView _referenceView;

    public void SetRewardRef(EventRewardRef rewardRef)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The tile of the reward, made by SetRewardRef.
    /// </summary>
    public ReferenceView GetReferenceView()
    {
        return _referenceView;
    }
}

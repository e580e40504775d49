using UnityEngine;

/// <summary>
/// Preview of a mystery box's reward: a box with its contents, or one reward with its name.
/// </summary>
public class RewardDialogElement : MonoBehaviour
{
    public void SetContent(MetaBox metaBox)
    {
        throw new System.NotImplementedException();
    }

    public void SetContent(RewardRef rewardRef, CoreContext core)
    {
        throw new System.NotImplementedException();
    }
}

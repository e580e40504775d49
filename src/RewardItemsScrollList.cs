using UnityEngine;

/// <summary>
/// Horizontal scroll list of the rewards of a battle, lined up from the left.
/// </summary>
public class RewardItemsScrollList : MonoBehaviour
{
    public UIScrollList scrollList;

    /// <summary>
    /// Width of all the items of the list, the spacing included.
    /// </summary>
    public static float TotalScrollListWidth(UIScrollList list)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Width of the items of the list up to and including the one at the index.
    /// </summary>
    public static float ScrollListWidthAfterItem(UIScrollList list, int index)
    {
        throw new System.NotImplementedException();
    }

    public void AddItem(GameObject item)
    {
        throw new System.NotImplementedException();
    }

    public void LineUpItems()
    {
        throw new System.NotImplementedException();
    }
}

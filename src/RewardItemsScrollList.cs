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
        return ScrollListWidthAfterItem(list, list.Count - 1);
    }

    /// <summary>
    /// Width of the items of the list up to and including the one at the index.
    /// </summary>
    public static float ScrollListWidthAfterItem(UIScrollList list, int index)
    {
        float width = 0f;
        for (int i = 0; i <= index && i < list.Count; i++)
        {
            SpriteRoot item = list.GetItem(i) as SpriteRoot;
            if (item != null)
            {
                width += item.width;
            }
        }
        return width;
    }

    /// <summary>
    /// Puts the reward view at the end of the list, in a list item sized to the view.
    /// </summary>
    public void AddItem(GameObject item)
    {
        UIListItemContainer container = new GameObject(item.name).AddComponent<UIListItemContainer>();
        container.gameObject.layer = scrollList.gameObject.layer;
        item.transform.parent = container.transform;
        item.transform.localPosition = Vector3.zero;
        container.ScanChildren();
        scrollList.AddItem(container);
    }

    /// <summary>
    /// Lays the items out side by side from the left of the list, scrolled to its start.
    /// </summary>
    public void LineUpItems()
    {
        scrollList.ScrollListTo(0f);
    }
}

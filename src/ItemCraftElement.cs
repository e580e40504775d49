using UnityEngine;

/// <summary>
/// Item picture of the upgrade dialog, with the changes against another item when one is given.
/// </summary>
public class ItemCraftElement : MonoBehaviour
{
    private MetaItem _metaItem;

    public MetaItem metaItem
    {
        get { return _metaItem; }
    }

    public void SetItem(MetaItem item)
    {
        SetItem(item, null);
    }

    public void SetItem(MetaItem item, MetaItem compareItem)
    {
        throw new System.NotImplementedException();
    }
}

using UnityEngine;

/// <summary>
/// Item picture of the upgrade dialog, with the changes against another item when one is given.
/// </summary>
public class ItemCraftElement : MonoBehaviour
{
    public Transform itemViewPlaceholder;
    public SpriteText nameText;
    public ItemDescriptionLabel descriptionLabel;

    private MetaItem _metaItem;
    private ItemView _itemView;

    public MetaItem metaItem
    {
        get { return _metaItem; }
    }

    public void SetItem(MetaItem item)
    {
        SetItem(item, null);
    }

    /// <summary>
    /// Shows the item's picture, name and properties; with compareItem the properties show their
    /// changes against it (the upgraded item against the current one).
    /// </summary>
    public void SetItem(MetaItem item, MetaItem compareItem)
    {
        _metaItem = item;
        _itemView.SetMetaItem(item);
        ItemProperties properties = item.itemProperties;
        nameText.Text = properties.GetFullItemNameLocalized(false);
        descriptionLabel.SetItem(properties, compareItem == null ? null : compareItem.itemProperties);
    }

    private void Awake()
    {
        _itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent<ItemView>();
        _itemView.transform.parent = itemViewPlaceholder;
        _itemView.transform.localPosition = Vector3.zero;
    }
}

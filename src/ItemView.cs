using UnityEngine;

/// <summary>
/// Picture of an item with its rarity background, tier and upgrade level, or a special picture
/// (question mark, star) in its place.
/// </summary>
public class ItemView : MonoBehaviour
{
    /// <summary>
    /// Pictures shown instead of an item.
    /// </summary>
    public enum SpecialContent
    {
        QUESTION,
        STAR,
    }

    /// <summary>
    /// The highest upgrade level the player can reach for the item with what he owns.
    /// </summary>
    public static int GetAvailableUpgradeLevel(Item item, App app)
    {
        throw new System.NotImplementedException();
    }

    public void SetItem(Item item)
    {
        throw new System.NotImplementedException();
    }

    public void SetMetaItem(MetaItem metaItem)
    {
        throw new System.NotImplementedException();
    }

    public void SetIItemRef(IItemRef itemRef, UIContext uiContext)
    {
        throw new System.NotImplementedException();
    }

    public void SetSpecialContent(SpecialContent content)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Shows no item.
    /// </summary>
    public void ResetItem()
    {
        throw new System.NotImplementedException();
    }
}

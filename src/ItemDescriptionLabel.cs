using UnityEngine;

/// <summary>
/// Label with an item's properties and effects, optionally compared with another item.
/// </summary>
public class ItemDescriptionLabel : MonoBehaviour
{
    public SpriteText label;

    /// <summary>
    /// The symbol that stands for the property in description texts.
    /// </summary>
    public static string GetPropertySymbol(ActorProperty property)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Text of the item's effects, compared with the other item's when one is given.
    /// </summary>
    public static string EffectDescription(ItemProperties properties, ItemProperties compareProperties, bool showName, bool showEffects)
    {
        throw new System.NotImplementedException();
    }

    public void SetItem(ItemProperties properties)
    {
        SetItem(properties, null);
    }

    public void SetItem(ItemProperties properties, ItemProperties compareProperties)
    {
        throw new System.NotImplementedException();
    }

    public void SetText(string text)
    {
        label.Text = text;
    }
}

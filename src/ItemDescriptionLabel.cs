using System.Text;
using UnityEngine;

/// <summary>
/// Label with an item's properties and effects, optionally compared with another item.
/// </summary>
public class ItemDescriptionLabel : MonoBehaviour
{
    public SpriteText label;

    /// <summary>
    /// The symbol that stands for the property in description texts: the labels' font draws these
    /// characters as the property's icon, as on the heroes' stats board. Empty for a property
    /// without an icon.
    /// </summary>
    public static string GetPropertySymbol(ActorProperty property)
    {
        switch (property)
        {
        case ActorProperty.DAMAGE:
            return "{";
        case ActorProperty.MAGIC_DAMAGE:
            return "|";
        case ActorProperty.DEFENCE:
            return "}";
        case ActorProperty.MAXHP:
            return "~";
        }
        return string.Empty;
    }

    /// <summary>
    /// Text of the item's effects, compared with the other item's when one is given: the effect's
    /// name and its values, each with its change against the other item's same effect. Empty for
    /// an item without an effect.
    /// </summary>
    public static string EffectDescription(ItemProperties properties, ItemProperties compareProperties, bool showName, bool showEffects)
    {
        if (properties.itemEffectRef == null)
        {
            return string.Empty;
        }

        StringBuilder text = new StringBuilder();
        if (showName)
        {
            text.Append(properties.itemEffectRef.name);
        }
        if (showEffects)
        {
            bool compare = compareProperties != null && compareProperties.itemEffectRef == properties.itemEffectRef;
            for (int i = 0; i < properties.effectValues.Length; ++i)
            {
                float value = properties.effectValues[i];
                if (value == 0)
                {
                    continue;
                }
                if (text.Length > 0)
                {
                    text.Append(' ');
                }
                text.Append(value);
                if (compare)
                {
                    text.Append(Difference(value - compareProperties.effectValues[i]));
                }
            }
        }
        return text.ToString();
    }

    public void SetItem(ItemProperties properties)
    {
        SetItem(properties, null);
    }

    /// <summary>
    /// The main property with its value (and its change against the other item when both have
    /// the same property), then the effects on the next line.
    /// </summary>
    public void SetItem(ItemProperties properties, ItemProperties compareProperties)
    {
        string text = string.Empty;
        if (properties.mainProperty != ActorProperty.UNDEFINED)
        {
            text = GetPropertySymbol(properties.mainProperty) + properties.mainPropertyValue;
            if (compareProperties != null && compareProperties.mainProperty == properties.mainProperty)
            {
                text += Difference(properties.mainPropertyValue - compareProperties.mainPropertyValue);
            }
        }

        string effects = EffectDescription(properties, compareProperties, true, true);
        if (effects.Length > 0)
        {
            text = text.Length > 0 ? text + "\n" + effects : effects;
        }
        label.Text = text;
    }

    /// <summary>
    /// A change as " (+3)" or " (-3)"; nothing for no change.
    /// </summary>
    private static string Difference(float difference)
    {
        if (difference > 0)
        {
            return " (+" + difference + ")";
        }
        if (difference < 0)
        {
            return " (" + difference + ")";
        }
        return string.Empty;
    }

    public void SetText(string text)
    {
        label.Text = text;
    }
}

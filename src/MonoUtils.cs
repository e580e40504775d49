using System.Xml;
using UnityEngine;

/// <summary>
/// Small helpers: XML fragments of reference records, money icons and showing or hiding a
/// branch of objects.
/// </summary>
public static class MonoUtils
{
    /// <summary>
    /// An element of the document with this name whose content is the XML text; null when the
    /// text is empty.
    /// </summary>
    public static XmlElement CreateElementFromText(XmlDocument document, string name, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        XmlElement element = document.CreateElement(name);
        element.InnerXml = text;
        return element;
    }

    /// <summary>
    /// Shows the icon of the currency ("soft" or "hard") and hides the other.
    /// </summary>
    public static void MoneyIcon(string currency, GameObject softIcon, GameObject hardIcon)
    {
        UnityUtils.SetVisible(softIcon, currency == "soft");
        UnityUtils.SetVisible(hardIcon, currency == "hard");
    }

    /// <summary>
    /// Shows or hides the object of the transform with all its children.
    /// </summary>
    public static void SetActive(Transform transform, bool active)
    {
        transform.gameObject.SetActiveRecursively(active);
    }
}

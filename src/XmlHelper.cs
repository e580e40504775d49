using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// Reads typed attributes of reference XML nodes. The plain readers need the attribute; the
/// "Or" readers give a marker value (empty, NaN, infinity, -1) when it is missing or empty.
/// Numbers use the invariant culture.
/// </summary>
public static class XmlHelper
{
    /// <summary>
    /// The first child element with this name, or null.
    /// </summary>
    public static XmlNode ChildNode(XmlNode node, string name)
    {
        if (node == null)
        {
            return null;
        }
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.NodeType == XmlNodeType.Element && child.Name == name)
            {
                return child;
            }
        }
        return null;
    }

    public static string StringAttribute(XmlNode node, string name)
    {
        string value = RawAttribute(node, name);
        if (value == null)
        {
            throw new XmlException("Attribute '" + name + "' is missing in <" + node.Name + ">");
        }
        return value;
    }

    public static string StringOrEmptyAttribute(XmlNode node, string name)
    {
        return RawAttribute(node, name) ?? string.Empty;
    }

    public static int IntAttribute(XmlNode node, string name)
    {
        return int.Parse(StringAttribute(node, name), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public static int IntOrNegativeAttribute(XmlNode node, string name)
    {
        string value = RawAttribute(node, name);
        return string.IsNullOrEmpty(value) ? -1 : int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public static float FloatAttribute(XmlNode node, string name)
    {
        return ParseFloat(StringAttribute(node, name));
    }

    public static float FloatOrNanAttribute(XmlNode node, string name)
    {
        return FloatOr(node, name, float.NaN);
    }

    public static float FloatOrInfinityAttribute(XmlNode node, string name)
    {
        return FloatOr(node, name, float.PositiveInfinity);
    }

    public static float FloatOrNegativeAttribute(XmlNode node, string name)
    {
        return FloatOr(node, name, -1f);
    }

    /// <summary>
    /// The enum member named by the attribute, ignoring case.
    /// </summary>
    public static T EnumAttribute<T>(XmlNode node, string name)
    {
        return LangUtils.StringToEnum<T>(StringAttribute(node, name));
    }

    /// <summary>
    /// The enum member named by the element itself, ignoring case: &lt;main_hand .../&gt; gives MAIN_HAND.
    /// </summary>
    public static T EnumAttribute<T>(XmlNode node)
    {
        return LangUtils.StringToEnum<T>(node.Name);
    }

    private static string RawAttribute(XmlNode node, string name)
    {
        if (node == null || node.Attributes == null)
        {
            return null;
        }
        XmlAttribute attribute = node.Attributes[name];
        return attribute != null ? attribute.Value : null;
    }

    private static float FloatOr(XmlNode node, string name, float missing)
    {
        string value = RawAttribute(node, name);
        return string.IsNullOrEmpty(value) ? missing : ParseFloat(value);
    }

    private static float ParseFloat(string value)
    {
        return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}

using System.Globalization;
using System.Xml;

/// <summary>Reads attributes and child elements of prototype XML. Numbers are invariant.</summary>
public static class XmlHelper
{
    public static XmlAttribute getAttribute(XmlNode node, string name)
    {
        return node != null && node.Attributes != null ? node.Attributes[name] : null;
    }

    /// <summary>The first child element with this name, or null.</summary>
    public static XmlNode getElement(XmlNode node, string name)
    {
        if (node == null)
            return null;
        foreach (XmlNode child in node.ChildNodes)
            if (child.NodeType == XmlNodeType.Element && child.Name == name)
                return child;
        return null;
    }

    /// <summary>The attribute's value, or null when the node has no such attribute.</summary>
    public static string getAsString(XmlNode node, string name)
    {
        XmlAttribute attr = getAttribute(node, name);
        return attr != null ? attr.Value : null;
    }

    /// <summary>The attribute as an integer; 0 when it is missing or no integer.</summary>
    public static int getAsInt32(XmlNode node, string name)
    {
        int value = 0;
        tryGetAsInt32(getAttribute(node, name), ref value);
        return value;
    }

    /// <summary>The tryGet forms leave <paramref name="value"/> unchanged and return false when there is nothing to read.</summary>
    public static bool tryGetAsString(XmlNode node, string name, ref string value)
    {
        XmlAttribute attr = getAttribute(node, name);
        if (attr == null)
            return false;
        value = attr.Value;
        return true;
    }

    public static bool tryGetAsInt32(XmlAttribute attr, ref int value)
    {
        int result;
        if (attr == null || !int.TryParse(attr.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            return false;
        value = result;
        return true;
    }

    public static bool tryGetAsDouble(XmlNode node, string name, ref double value)
    {
        XmlAttribute attr = getAttribute(node, name);
        double result;
        if (attr == null || !double.TryParse(attr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            return false;
        value = result;
        return true;
    }
}

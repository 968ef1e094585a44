/*
 * Turns XML text into an XMLNode tree, keeping elements and their attributes and dropping text and
 * comments. The result is a nameless root that holds the document element, so every path begins
 * with that element's name. Null or empty text gives an empty root.
 */
using System.Xml;

public class XMLParser
{
    public XMLNode Parse(string a_xmlText)
    {
        XMLNode root = new XMLNode();
        if (string.IsNullOrEmpty(a_xmlText))
        {
            return root;
        }

        XmlDocument document = new XmlDocument();
        document.LoadXml(a_xmlText);
        root.AddChild(convert(document.DocumentElement));
        return root;
    }

    private XMLNode convert(XmlElement a_element)
    {
        XMLNode node = new XMLNode();
        node.tagName = a_element.Name;
        foreach (XmlAttribute attribute in a_element.Attributes)
        {
            node.SetAttribute(attribute.Name, attribute.Value);
        }
        foreach (XmlNode child in a_element.ChildNodes)
        {
            XmlElement childElement = child as XmlElement;
            if (childElement != null)
            {
                node.AddChild(convert(childElement));
            }
        }
        return node;
    }
}

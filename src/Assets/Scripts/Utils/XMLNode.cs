/*
 * Holds a parsed XML element as a tag name, its attributes, and its children grouped by tag in
 * document order, and answers path lookups on that tree. GetNodeList and GetValue both use getNode
 * to follow every part except the last, then read the last part as a child tag or as an
 * @attribute. When a lookup finds nothing, they return an empty list or string.Empty instead of
 * null. A list that is found is the node's own list, not a copy.
 */
using System.Collections.Generic;

// A path alternates element names and indexes and may end with an attribute: "data>0>items>0>item>3>@id".
public class XMLNode
{
    internal string tagName = string.Empty;
    private Dictionary<string, string> _attributes = new Dictionary<string, string>();
    private Dictionary<string, List<XMLNode>> _children = new Dictionary<string, List<XMLNode>>();

    internal void SetAttribute(string a_name, string a_value)
    {
        _attributes[a_name] = a_value;
    }

    internal void AddChild(XMLNode a_child)
    {
        List<XMLNode> list;
        // Children with the same tag share one list, so an index in a path counts only siblings
        // that have that tag.
        if (!_children.TryGetValue(a_child.tagName, out list))
        {
            list = new List<XMLNode>();
            _children[a_child.tagName] = list;
        }
        list.Add(a_child);
    }

    public List<XMLNode> GetNodeList(string a_path)
    {
        string[] parts = a_path.Split('>');
        XMLNode parent = getNode(parts, parts.Length - 1);
        List<XMLNode> list;
        if (parent == null || !parent._children.TryGetValue(parts[parts.Length - 1], out list))
        {
            return new List<XMLNode>();
        }
        return list;
    }

    public string GetValue(string a_path)
    {
        string[] parts = a_path.Split('>');
        string last = parts[parts.Length - 1];
        XMLNode node = getNode(parts, parts.Length - 1);
        string value;
        if (node == null || !last.StartsWith("@") || !node._attributes.TryGetValue(last.Substring(1), out value))
        {
            return string.Empty;
        }
        return value;
    }

    // Follows the first a_count parts, which come in pairs of name and index.
    private XMLNode getNode(string[] a_parts, int a_count)
    {
        // An odd count leaves a name without its index, as in "data>items", so nothing is found.
        // For "data>0>items>0>item>3>@id" the count is 6, and the walk goes through the pairs
        // (data,0), (items,0) and (item,3).
        if (a_count % 2 != 0)
        {
            return null;
        }

        XMLNode node = this;
        for (int p = 0; p < a_count; p += 2)
        {
            List<XMLNode> list;
            int index;
            if (!node._children.TryGetValue(a_parts[p], out list) || !int.TryParse(a_parts[p + 1], out index) || index < 0 || index >= list.Count)
            {
                return null;
            }
            node = list[index];
        }
        return node;
    }
}

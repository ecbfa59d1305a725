/*
 * Element node that writes itself and its subtree back to XML text, finds descendant elements by
 * tag name, and supplies a comparison for sorting nodes by their first child's text.
 */
using System.Security;
using System.Text;

namespace Dralavia.Xml
{
    public class XmlElement : XmlNode
    {
        public XmlElement(XmlNode _Parent) : base(_Parent, XmlNodeType.Element)
        {
        }

        public XmlNodeList GetElementsByTagName(string _Name)
        {
            XmlNodeList nodeList = new XmlNodeList();
            CollectElements(this, _Name, nodeList);
            return nodeList;
        }

        /// <summary>
        /// Walks depth-first in preorder over element children only. CDATA children are neither
        /// matched nor descended into, and the element itself is not included, only its
        /// descendants.
        /// </summary>
        private static void CollectElements(XmlNode _Node, string _Name, XmlNodeList _Result)
        {
            foreach (XmlNode child in _Node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    if (child.Name == _Name)
                    {
                        _Result.Add(child);
                    }
                    CollectElements(child, _Name, _Result);
                }
            }
        }

        public override string ToXmlString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append('<').Append(Name);
            foreach (XmlAttribute attr in Attributes)
            {
                builder.Append(' ').Append(attr.Name).Append("=\"").Append(SecurityElement.Escape(attr.Text)).Append('"');
            }
            builder.Append('>');
            // An element's own Text is written only when it has no child nodes. With children,
            // each child is written in turn, and element children are followed by CRLF.
            if (ChildNodes.Count == 0)
            {
                builder.Append(SecurityElement.Escape(Text));
            }
            else
            {
                foreach (XmlNode child in ChildNodes)
                {
                    builder.Append(child.ToXmlString());
                    if (child.NodeType == XmlNodeType.Element)
                    {
                        builder.Append("\r\n");
                    }
                }
            }
            return builder.Append("</").Append(Name).Append('>').ToString();
        }

        /// <summary>
        /// Comparison for List.Sort that is numeric when both first-child texts parse as int and
        /// ordinal otherwise. For example, "9" sorts before "10" numerically, though ordinally "10"
        /// comes first; a node without children counts as the empty string.
        /// </summary>
        public static int SortByFirstChildInnerText(XmlNode _A, XmlNode _B)
        {
            string a = _A.ChildNodes.Count > 0 ? _A.ChildNodes[0].InnerText : string.Empty;
            string b = _B.ChildNodes.Count > 0 ? _B.ChildNodes[0].InnerText : string.Empty;
            int numA, numB;
            if (int.TryParse(a, out numA) && int.TryParse(b, out numB))
            {
                return numA.CompareTo(numB);
            }
            return string.CompareOrdinal(a, b);
        }
    }
}

/*
 * Base node of the tree: name, text, parent, child list and attributes, plus escaping
 * serialization. Elements and attributes derive from it.
 */
using System.Security;

namespace Dralavia.Xml
{
    public class XmlNode
    {
        private XmlNode m_Parent;
        private XmlNodeType m_NodeType;
        private XmlNodeList m_ChildNodes = new XmlNodeList();
        private XmlAttributeCollection m_Attributes = new XmlAttributeCollection();

        public XmlNode(XmlNode _Parent, XmlNodeType _NodeType)
        {
            m_Parent = _Parent;
            m_NodeType = _NodeType;
            // Text starts empty so parsers can append with += and Escape always gets a string;
            // Name stays null until set.
            Text = string.Empty;
        }

        public string Name { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// An alias of Text alone; it does not gather the text of child nodes.
        /// </summary>
        public string InnerText
        {
            get { return Text; }
            set { Text = value; }
        }

        public XmlNodeType NodeType
        {
            get { return m_NodeType; }
        }

        public XmlNode ParentNode
        {
            get { return m_Parent; }
        }

        public XmlNodeList ChildNodes
        {
            get { return m_ChildNodes; }
        }

        public XmlAttributeCollection Attributes
        {
            get { return m_Attributes; }
        }

        public XmlNode AppendChild(XmlNode _Child)
        {
            // The parent becomes this node, whatever was passed to the child's constructor.
            _Child.m_Parent = this;
            m_ChildNodes.Add(_Child);
            return _Child;
        }

        public void RemoveAll()
        {
            m_ChildNodes.Clear();
            m_Attributes.Clear();
        }

        public virtual string ToXmlString()
        {
            // CDATA text is written raw inside its markers; the text of other nodes is
            // XML-escaped.
            if (m_NodeType == XmlNodeType.CDATA)
            {
                return "<![CDATA[" + Text + "]]>";
            }
            return SecurityElement.Escape(Text);
        }
    }
}

/*
 * Attribute node whose Name and Text hold the attribute's name and value.
 */
namespace Dralavia.Xml
{
    public class XmlAttribute : XmlNode
    {
        public XmlAttribute(XmlNode _Parent) : base(_Parent, XmlNodeType.Attribute)
        {
        }
    }
}

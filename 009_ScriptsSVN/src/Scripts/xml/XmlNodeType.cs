/*
 * Kinds of node the tree holds: elements, attributes and CDATA sections.
 */
namespace Dralavia.Xml
{
    public enum XmlNodeType
    {
        Element,
        Attribute,
        CDATA
    }
}

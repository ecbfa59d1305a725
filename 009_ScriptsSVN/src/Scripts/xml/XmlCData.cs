/*
 * An XmlNode tagged as CDATA under the given parent.
 */
namespace Dralavia.Xml
{
    class XmlCData : XmlNode
    {
        public XmlCData(XmlNode _Parent) : base(_Parent, XmlNodeType.CDATA)
        {
            
        }
    }
}

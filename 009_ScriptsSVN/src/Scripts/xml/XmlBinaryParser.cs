using System.IO;
using System.Text;

namespace Dralavia.Xml
{
    /// Binary XML (after LZF decompression), one element after another depth first, little-endian:
    /// name, text (length-prefixed UTF-8 strings as BinaryWriter writes them), int32 attribute count
    /// with name and value of each, int32 child element count, then the child elements.
    public static class XmlBinaryParser
    {
        public static XmlNode ParseDocument(byte[] _Data)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(_Data), Encoding.UTF8))
            {
                return ReadElement(reader, null);
            }
        }

        private static XmlElement ReadElement(BinaryReader _Reader, XmlNode _Parent)
        {
            XmlElement elem = new XmlElement(_Parent);
            elem.Name = _Reader.ReadString();
            elem.Text = _Reader.ReadString();
            for (int i = _Reader.ReadInt32(); i > 0; --i)
            {
                XmlAttribute attr = new XmlAttribute(elem);
                attr.Name = _Reader.ReadString();
                attr.Text = _Reader.ReadString();
                elem.Attributes.Append(attr);
            }
            for (int i = _Reader.ReadInt32(); i > 0; --i)
            {
                elem.AppendChild(ReadElement(_Reader, elem));
            }
            return elem;
        }
    }
}

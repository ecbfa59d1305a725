/*
 * List of attributes with lookup by name. The indexer and GetNamedItem return the first attribute
 * whose Name matches exactly, or null when none does; Append keeps duplicates.
 */
using System.Collections.Generic;

namespace Dralavia.Xml
{
    public class XmlAttributeCollection : List<XmlAttribute>
    {
        public XmlAttribute this[string _Name]
        {
            get { return GetNamedItem(_Name); }
        }

        public XmlAttribute GetNamedItem(string _Name)
        {
            return Find(delegate(XmlAttribute _Attr) { return _Attr.Name == _Name; });
        }

        public void Append(XmlAttribute _Attr)
        {
            Add(_Attr);
        }
    }
}

/*
 * Turns XML text into an element tree in a single left-to-right scan. ParseDocument dispatches on
 * what starts at the current position, ParseStartTag builds each element with its attributes, and
 * current tracks the open element that receives text and children. The result is the first
 * top-level element, or null when there is none.
 */
using System;
using System.Net;

namespace Dralavia.Xml
{
    /// Text XML to an element tree: elements, attributes, text and CDATA; declarations, comments and doctypes are skipped.
    public static class XmlParser
    {
        public static XmlNode ParseDocument(ref string _Xml)
        {
            // The string is only read; the ref argument is never changed.
            string xml = _Xml;
            XmlElement root = null;
            XmlElement current = null;
            int pos = 0;
            while (pos < xml.Length)
            {
                if (xml[pos] != '<')
                {
                    int end = xml.IndexOf('<', pos);
                    if (end < 0)
                    {
                        end = xml.Length;
                    }
                    // Text before the root or after it closes has no element and is dropped. Other
                    // text is entity-decoded and appended, including whitespace between children,
                    // so in "<a>\n <b/>\n</a>" a.Text holds the whitespace around b.
                    if (current != null)
                    {
                        current.Text += WebUtility.HtmlDecode(xml.Substring(pos, end - pos));
                    }
                    pos = end;
                }
                else if (string.CompareOrdinal(xml, pos, "<![CDATA[", 0, 9) == 0)
                {
                    int end = xml.IndexOf("]]>", pos, StringComparison.Ordinal);
                    XmlCData cdata = new XmlCData(current);
                    cdata.Text = xml.Substring(pos + 9, end - pos - 9);
                    current.AppendChild(cdata);
                    // CDATA is kept undecoded, both as a child node and in the parent's Text.
                    current.Text += cdata.Text;
                    pos = end + 3;
                }
                else if (string.CompareOrdinal(xml, pos, "<!--", 0, 4) == 0)
                {
                    pos = xml.IndexOf("-->", pos, StringComparison.Ordinal) + 3;
                }
                else if (xml[pos + 1] == '?' || xml[pos + 1] == '!')
                {
                    // This test must come after the CDATA and comment checks, which also begin
                    // with "<!". Declarations and doctypes are skipped to the next '>'.
                    pos = xml.IndexOf('>', pos) + 1;
                }
                else if (xml[pos + 1] == '/')
                {
                    pos = xml.IndexOf('>', pos) + 1;
                    // The closing name is not compared with the open element; the scan just moves
                    // up one level, and to null after the root closes.
                    current = current.ParentNode as XmlElement;
                }
                else
                {
                    pos = ParseStartTag(xml, pos + 1, ref current, ref root);
                }
            }
            return root;
        }

        private static int ParseStartTag(string _Xml, int _Pos, ref XmlElement _Current, ref XmlElement _Root)
        {
            XmlElement elem = new XmlElement(_Current);
            int start = _Pos;
            // _Pos starts just past '<', and the name runs to the first whitespace, '/' or '>'.
            while (!char.IsWhiteSpace(_Xml[_Pos]) && _Xml[_Pos] != '/' && _Xml[_Pos] != '>')
            {
                ++_Pos;
            }
            elem.Name = _Xml.Substring(start, _Pos - start);
            if (_Current != null)
            {
                _Current.AppendChild(elem);
            }
            else if (_Root == null)
            {
                _Root = elem;
            }
            while (true)
            {
                while (char.IsWhiteSpace(_Xml[_Pos]))
                {
                    ++_Pos;
                }
                // For a self-closing tag, _Current is left unchanged, so the element gets no
                // children.
                if (_Xml[_Pos] == '/')
                {
                    return _Xml.IndexOf('>', _Pos) + 1;
                }
                if (_Xml[_Pos] == '>')
                {
                    _Current = elem;
                    return _Pos + 1;
                }
                int equals = _Xml.IndexOf('=', _Pos);
                XmlAttribute attr = new XmlAttribute(elem);
                attr.Name = _Xml.Substring(_Pos, equals - _Pos).Trim();
                _Pos = equals + 1;
                while (char.IsWhiteSpace(_Xml[_Pos]))
                {
                    ++_Pos;
                }
                // The value may be in single or double quotes, whichever follows '=', and is
                // entity-decoded. For example, name='a&amp;b' yields "a&b".
                char quote = _Xml[_Pos];
                int valueEnd = _Xml.IndexOf(quote, _Pos + 1);
                attr.Text = WebUtility.HtmlDecode(_Xml.Substring(_Pos + 1, valueEnd - _Pos - 1));
                elem.Attributes.Append(attr);
                _Pos = valueEnd + 1;
            }
        }
    }
}

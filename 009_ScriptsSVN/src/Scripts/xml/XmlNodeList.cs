/*
 * Plain list of nodes that holds each node's children and the results of tag-name searches.
 */
using System.Collections.Generic;

namespace Dralavia.Xml
{
    public class XmlNodeList : List<XmlNode>
    {
    }
}

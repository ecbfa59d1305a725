/*
 * Reads and writes a flat configuration XML in which each element under the root becomes one named
 * value, and its "type" attribute picks int, float or string. LoadConfiguration gathers the
 * elements into a dictionary keyed by element name and passes it to a new CCCConfiguration through
 * FromDictionary. SaveConfiguration goes the other way: it takes the dictionary from Instance and
 * writes one typed element per entry under a global_configuration root. Instance throws until
 * CCCBaseConfiguration.Instance has been set, so some load or initialization must run before
 * saving.
 */
using Dralavia.Xml;
using System;
using System.Collections.Generic;

public class CCCConfiguration
    : CCCBaseConfiguration
{
    public CCCConfiguration()
    {
    }

    public static CCCConfiguration Instance
    {
        get
        {
            if (CCCBaseConfiguration.Instance == null)
            {
                throw new Exception(
                    "CCCBaseConfiguration not initialized yet!");
            }
            return (CCCConfiguration)CCCBaseConfiguration.Instance;
        }
    }

    public static void LoadConfiguration(XmlDocument document)
    {
        Dictionary<string, Value> values = new Dictionary<string, Value>();
        foreach (XmlNode node in document.DocumentElement.ChildNodes)
        {
            // Only element children count. Comments, whitespace text and other node kinds between
            // elements are skipped.
            if (node.NodeType == XmlNodeType.Element)
            {
                // An element with no type attribute keeps the EType that a new Value starts with.
                Value value = new Value();
                value.SValue = node.InnerText;
                foreach (XmlNode attribute in node.Attributes)
                {
                    if (attribute.NodeType == XmlNodeType.Attribute
                        && attribute.Name == "type")
                    {
                        if (attribute.InnerText == "int")
                        {
                            value.EType = ValueType.VALUE_INT;
                        }
                        else if (attribute.InnerText == "float")
                        {
                            value.EType = ValueType.VALUE_FLOAT;
                        }
                        else
                        {
                            // Any type text other than exactly "int" or "float", for example "Int"
                            // or "bool", is treated as a string.
                            value.EType = ValueType.VALUE_STRING;
                        }
                    }
                }
                // If two elements share a name, the later one overwrites the earlier one.
                values[node.Name] = value;
            }
        }
        new CCCConfiguration().FromDictionary(values);
    }

    public static void SaveConfiguration(string path)
    {
        // Reading Instance throws if no configuration is loaded yet. The cast inside it fails if
        // the base instance is another subtype.
        Dictionary<string, Value> values = Instance.ToDictionary();
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<global_configuration></global_configuration>");
        foreach (KeyValuePair<string, Value> kvp in values)
        {
            XmlElement element = doc.CreateElement(kvp.Key);
            element.InnerText = kvp.Value.SValue;
            // For example, an entry "speed" holding "1.5" as VALUE_FLOAT is written as <speed
            // type="float">1.5</speed>. LoadConfiguration reads that element back to the same key,
            // text and type.
            string type = "string";
            if (kvp.Value.EType == ValueType.VALUE_INT)
            {
                type = "int";
            }
            else if (kvp.Value.EType == ValueType.VALUE_FLOAT)
            {
                type = "float";
            }
            XmlAttribute attrib = doc.CreateAttribute("type");
            attrib.InnerText = type;
            element.Attributes.Append(attrib);
            doc.DocumentElement.AppendChild(element);
        }
        doc.Save(path);
    }
}

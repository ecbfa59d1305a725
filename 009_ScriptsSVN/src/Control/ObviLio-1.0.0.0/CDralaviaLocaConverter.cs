using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Dralavia.Xml;

/// <summary>
/// Converts the XML loca format produced by the office to the binary loca format the game expects
/// </summary>
public class CDralaviaLocaConverter
{
    //member attributes
    string _XmlFile;
    string _OutputPath;
    List<string> _Languages;
    //end member attributes

    //constructor(s)
    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="XmlFile">path to the file that contains the loca in xml format</param>
    /// <param name="OutputPath">where to write the .dat file to</param>
    /// <param name="Languages">a list of the languages that will be converted</param>
    public CDralaviaLocaConverter(string XmlFile, string OutputPath, List<string> Languages)
    {
        _XmlFile = XmlFile;
        _OutputPath = OutputPath;
        _Languages = Languages;
    }
    //end constructor(s)

    /// <summary>
    /// Converts
    /// </summary>
    public void Convert()
    {
        XmlDocument xDoc = new XmlDocument();
        xDoc.Load(_XmlFile);

        Dictionary<string, BinaryWriter> WriterCache = new Dictionary<string, BinaryWriter>();
        foreach (string language in _Languages)
        {
            // No separator is inserted, so OutputPath must end with one. For example, "out/" +
            // "en" gives "out/en.dat". FileMode.Create truncates any existing file.
            FileStream stream = new FileStream(_OutputPath + language + ".dat", FileMode.Create);
            // A language listed twice makes Add throw ArgumentException after its second file has
            // already been opened.
            WriterCache.Add(language, new BinaryWriter(stream));
        }

        XmlNodeList nodes = xDoc.DocumentElement.GetElementsByTagName("text");
        foreach (XmlNode textNode in nodes)
        {
            int id = 0;
            bool idPresent = false;
            //first getting the id from the xml node
            foreach (XmlNode child in textNode.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == "id_text")
                {
                    // Only the first id_text element is used. Non-numeric text throws
                    // FormatException and stops the conversion.
                    id = System.Convert.ToInt32(child.InnerText);
                    idPresent = true;
                    break;
                }
            }
            //if we didn't get an id from the current xml node then we throw an error.  It's a bad bad thing when the xml file doesn't have
            //this info

            if (idPresent == false)
            {
                throw new InvalidOperationException("Invalid format. Expected ID tag");
            }
            CDralaviaDebug.Log("Converting text with id " + id + " to binary format");

            //foreach translatable language and it's correspinding binary writer, we will write the translation to the binary file.
            foreach (KeyValuePair<string, BinaryWriter> writerKeyValuePair in WriterCache)
            {
                string currentLanguage = writerKeyValuePair.Key;
                BinaryWriter currentWriter = writerKeyValuePair.Value;
                string text = string.Empty;
                bool HasTranslation = false;
                foreach (XmlNode child in textNode.ChildNodes)
                {
                    if (child.NodeType == XmlNodeType.Element && child.Name == currentLanguage)
                    {
                        // If a language element appears more than once, the last one wins.
                        text = child.InnerText;
                        HasTranslation = true;
                    }
                }
                if (!HasTranslation)
                {
                    // A single missing translation aborts the whole conversion, for every
                    // language.
                    throw new InvalidOperationException("Translation for language " + currentLanguage + " for ID " + id + " not found.");
                }
                // Each record is an Int32 id, a string prefixed with its 7-bit-encoded length in
                // UTF-8, and a zero terminator. For example, id 5 with "Hi" gives 05 00 00 00 02
                // 48 69 00.
                currentWriter.Write(id);
                currentWriter.Write(text);
                currentWriter.Write((Byte)0);
            }
        }  

        foreach (BinaryWriter writer in WriterCache.Values)
        {
            writer.Close();
        }
    }
}

/*
 * Parses records lazily into a cache keyed by Id and writes edits back to the document and file.
 * Document is loaded from XmlFile on first access unless it was set directly, and setting it drops
 * the cache. Create, Save and Delete each change the DOM, update the cache, then write the file.
 * Save and Delete locate the stored record by XId, so a changed Id is re-keyed. Changes is cleared
 * after parsing, so Save writes only edits made afterward.
 */
using System;
using System.Collections.Generic;

using Dralavia.Xml;

/// <summary>
/// Records of one balancing xml file: under the root one element (XmlTagName) per record, in it one element
/// per property (TagNames: property -> tag) with the value as inner text. Saving writes back into XmlFile when set.
/// </summary>
public abstract class XmlManager<T> : IManagerSaveable where T : Editable, CCIValuesSetGet, new () {
  public static string _XmlTagName;

  private XmlDocument _Document;
  private string _XmlFile;
  private Dictionary<int, T> _Cache;

  public XmlManager () {
  }

  public abstract string XmlTagName {
    get;
  }

  public abstract Dictionary<string, string> TagNames {
    get;
  }

  public abstract string GetTagForProperty (string property);

  public XmlDocument Document {
    get {
      // With neither a document nor a file set, this returns null, and XmlRoot then fails.
      if (_Document == null && _XmlFile != null) {
        _Document = new XmlDocument ();
        _Document.Load (_XmlFile);
      }
      return _Document;
    }
    set {
      _Document = value;
      // Drops the cache, so the next Cache access re-parses the new document.
      _Cache = null;
    }
  }

  public string XmlFile {
    get {
      return _XmlFile;
    }
    set {
      _XmlFile = value;
    }
  }

  public XmlElement XmlRoot {
    get {
      return Document.DocumentElement;
    }
  }

  public Dictionary<int, T> Cache {
    get {
      if (_Cache == null) {
        _Cache = new Dictionary<int, T> ();
        foreach (XmlNode node in XmlRoot.ChildNodes) {
          // Skips non-element nodes and other tag names; for duplicate ids, the later record
          // overwrites the earlier one.
          if (node.NodeType == XmlNodeType.Element && node.Name == XmlTagName) {
            T editable = CreateFromXml ((XmlElement)node);
            _Cache [editable.Id] = editable;
          }
        }
      }
      return _Cache;
    }
  }

  protected virtual T CreateFromXml (XmlElement xElement) {
    T editable = new T ();
    foreach (KeyValuePair<string, string> tag in TagNames) {
      XmlNode prop = FindChild (xElement, tag.Value);
      if (prop != null) {
        // A missing child tag leaves that property at its default.
        editable.SetValue (ValueKey (tag.Key), prop.InnerText);
      }
    }
    // A freshly parsed record starts with no pending changes.
    editable.Changes.Clear ();
    return editable;
  }

  public T GetById (int id) {
    T editable;
    if (!Cache.TryGetValue (id, out editable)) {
      throw new NotFoundException ("Did not found " + typeof (T).Name + " with id = \"" + id + "\"");
    }
    return editable;
  }

  public List<T> GetAll () {
    // Returns a new list, but its elements are the cached objects themselves.
    return new List<T> (Cache.Values);
  }

  public void Create (Editable editable) {
    // int.MinValue marks an unset id; the new id is the largest key plus one, at least 1. For
    // example, keys 3 and 7 give 8, and an empty cache gives 1.
    if (editable.Id == int.MinValue) {
      int id = 1;
      foreach (int key in Cache.Keys) {
        id = Math.Max (id, key + 1);
      }
      editable.Id = id;
    }
    XmlElement record = Document.CreateElement (XmlTagName);
    // Writes every mapped property, the id included.
    foreach (KeyValuePair<string, string> tag in TagNames) {
      XmlElement prop = Document.CreateElement (tag.Value);
      prop.InnerText = ((T)editable).GetValue (ValueKey (tag.Key));
      record.AppendChild (prop);
    }
    XmlRoot.AppendChild (record);
    Cache [editable.Id] = (T)editable;
    WriteFile ();
  }

  public virtual void Save (Editable editable) {
    // Only changed properties are written; a tag missing from the record is appended.
    XmlElement record = FindRecord (editable.XId);
    foreach (KeyValuePair<string, string> change in editable.Changes) {
      string tag = GetTagForProperty (change.Key);
      XmlNode prop = FindChild (record, tag) ?? record.AppendChild (Document.CreateElement (tag));
      prop.InnerText = change.Value;
    }
    // Re-keys the cache from the old id to the new one. For example, XId 5 and Id 9 remove key 5
    // and add key 9.
    Cache.Remove (editable.XId);
    Cache [editable.Id] = (T)editable;
    WriteFile ();
  }

  public void Delete (Editable editable) {
    // FindRecord throws when the record is absent, before anything is changed.
    XmlRoot.ChildNodes.Remove (FindRecord (editable.XId));
    Cache.Remove (editable.XId);
    WriteFile ();
  }

  private XmlElement FindRecord (int xId) {
    string idTag = GetTagForProperty ("id");
    foreach (XmlNode node in XmlRoot.ChildNodes) {
      XmlNode id = node.NodeType == XmlNodeType.Element ? FindChild (node, idTag) : null;
      // Compares the id text to xId in decimal, so text such as "007" does not match 7.
      if (id != null && id.InnerText == string.Empty + xId) {
        return (XmlElement)node;
      }
    }
    throw new NotFoundException ("Did not found " + XmlTagName + " with id = \"" + xId + "\"");
  }

  private static XmlNode FindChild (XmlNode parent, string tag) {
    foreach (XmlNode child in parent.ChildNodes) {
      if (child.NodeType == XmlNodeType.Element && child.Name == tag) {
        return child;
      }
    }
    return null;
  }

  // property "textId" is the value key "TextId" of CCIValuesSetGet
  private static string ValueKey (string property) {
    // Only the first character is upper-cased, so "repairCostIngame" becomes "RepairCostIngame".
    return char.ToUpperInvariant (property [0]) + property.Substring (1);
  }

  private void WriteFile () {
    // Without a file, edits stay in the in-memory document only.
    if (_XmlFile != null) {
      Document.Save (_XmlFile);
    }
  }
}

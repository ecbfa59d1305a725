/*
 * Keeps localized texts in an XML document. The root's "languages" attribute lists language names
 * separated by ';', and each <text> element holds an <id_text>, one child element per language and
 * a <comment>. In the editor, the constructor loads the document itself; elsewhere ReloadLocaData
 * must supply it before any lookup. Init builds the id-to-language-to-text cache lazily from the
 * document. Create and Edit change both the document and the cache, sort the root's children and
 * save the document to _XmlPath.
 */
using System;
using System.Collections.Generic;

using Dralavia.Xml;

//-------------------------------------------------------------------------

public class CDralaviaLocaXmlIO : CSingleton<CDralaviaLocaXmlIO>, IDralaviaLocaIOManager
{
	private static CDralaviaLocaXmlIO instance;
	/// <summary>
	/// The constructor replaces this with the uncompressed path when running in the editor. Create
	/// and Edit save to whatever path is current.
	/// </summary>
	private static string _XmlPath = "Assets/Resources/Xml/texts.xml.lzf.bytes";
	public static string XmlPath
	{
		get
		{
			return _XmlPath;
		}
		set
		{
			_XmlPath = value;
		}
	}
	
	//-------------------------------------------------------------------------
	private string _Language;
	private List<string> _Languages;
	public List<string> Languages
	{
		get
		{
			return _Languages;
		}
	}

	public string Language
	{
		get
		{
			return _Language;
		}
		set
		{
			_Language = value;
		}
	}
	
	//-------------------------------------------------------------------------
	private XmlDocument	_Document;
	
	//-------------------------------------------------------------------------
	public CDralaviaLocaXmlIO()
		{
		
		// Outside the editor, _Document and _Languages stay null here, so HasLanguage returns
		// false until ReloadLocaData runs.
		if(CDralaviaAppInfo.IsInEditor())
		{
		_XmlPath = "Assets/Resources/Xml/texts.xml";
		_Document = CSingleton<CDralaviaFileLoader>.GetInstance().LoadXmlFile(XmlPath,false);

		_Languages = new List<string>();
		foreach (XmlAttribute _Attr in _Document.DocumentElement.Attributes)
		{
			if(_Attr.Name == "languages")
			{
				// For example, "eng;fra" yields eng and fra. A trailing ';' would also add an
				// empty name.
				string[] _Lngs = _Attr.InnerText.Split(';');
				foreach(string _Lng in _Lngs)
				{
					_Languages.Add(_Lng);
				}
			}
		}
		}
		}
	
	//-------------------------------------------------------------------------
	public static CDralaviaLocaXmlIO GetInstance()
	{
		if(instance == null)
		{
			// The instance is kept in this class's own static field and created on the first call.
			instance = new CDralaviaLocaXmlIO();
		}
		return instance;
	}

	//-------------------------------------------------------------------------
	public bool HasLanguage(string _Lng)
	{
		return (_Languages == null? false: _Languages.Contains(_Lng));
	}

	//-------------------------------------------------------------------------
	private void Init()
	{
		// Rebuilds the cache from the whole document, so _Document and _Languages must already be
		// set.
		_Texts = new Dictionary<int, Dictionary<string, string>>();

		foreach (XmlNode _Node in _Document.GetElementsByTagName("text"))
		{
			// int.MinValue marks a <text> element that has no id_text child.
			int _Id = int.MinValue;
			Dictionary<string, string> _LanguageTexts = new Dictionary<string, string>();

			foreach (XmlNode _Child in _Node.ChildNodes)
			{
				if(_Child.Name == "id_text")
				{
					_Id = Convert.ToInt32(_Child.InnerText);
				}
				else if(_Languages.Contains(_Child.Name))
				{
					_LanguageTexts.Add(_Child.Name,_Child.InnerText);
				}
			}

			// An element that is missing a language or an id is only logged and is still added.
			// Two elements without ids would both use int.MinValue, and the second Add throws.
			if(_LanguageTexts.Count != _Languages.Count || _Id == int.MinValue)
			{
				string _Info = string.Empty;
				foreach(KeyValuePair<string, string> _KVP in _LanguageTexts)
				{
					_Info += "Key: " + _KVP.Key + "Value: " + _KVP.Value +"\n";
				}

				CDralaviaDebug.LogWarning("LocaId: " + _Id + " LangCount: " + _LanguageTexts.Count + " should be: " + _Languages.Count + "Info:\n" + _Info);
			}

			_Texts.Add(_Id,_LanguageTexts);
		}
	}
	
	//-------------------------------------------------------------------------
	public void ReloadLocaData(XmlDocument doc)
	{
		_Document = doc;

		_Languages = new List<string>();
		foreach (XmlAttribute _Attr in _Document.DocumentElement.Attributes)
		{


			if(_Attr.Name == "languages")
			{
				string[] _Lngs = _Attr.InnerText.Split(';');
				foreach(string _Lng in _Lngs)
				{
					_Languages.Add(_Lng);
					CDralaviaDebug.Log(_Lng);
				}
			}
		}





		// Always rebuilds the cache, so texts from the previous document do not remain.
		Init();
	}

	//-------------------------------------------------------------------------
	private Dictionary<int,Dictionary<string,string>> _Texts;
	public string Get(int id)
	{
		if(_Texts == null)
			Init();
			
		string _LocaText;
		Dictionary<string,string> _LanguageTexts;
		if(_Texts.TryGetValue(id, out _LanguageTexts))
		{
			// Lookup order: the current language if its text is non-empty; outside the editor, the
			// "eng" text; otherwise a marker such as "###eng(42)" for language eng and id 42.
			if(_LanguageTexts.TryGetValue(_Language,out _LocaText) && _LocaText != string.Empty)
			{
				return _LocaText;
			}
			else if(!CDralaviaAppInfo.IsInEditor() && _LanguageTexts.TryGetValue("eng",out _LocaText) && _LocaText != string.Empty)
			{
				return _LocaText;
			}
		}
		

		return "###" + _Language +"(" + id + ")";
	}

	//-------------------------------------------------------------------------
	public string Get(int id,object[] args)
	{
		// Format also runs on the marker text when the id is missing.
		return string.Format(Get(id),args);
	}

	//-------------------------------------------------------------------------
	public Dictionary<string, string> GetAll(int id)
	{
		if(_Texts == null)
			Init();
			
		return _Texts[id];
	}

	//-------------------------------------------------------------------------
	public int Create(string comment)
	{
		return Create(string.Empty,comment);
	}

	//-------------------------------------------------------------------------
	public int Create(string localizedText, string comment)
	{
		return Create(localizedText,comment,GetNextId());
	}

	//-------------------------------------------------------------------------
	private int GetNextId()
	{
		if(_Texts == null)
			Init();
			
		// Starts at 0, so an empty set gives 1 and negative ids are ignored. For example, keys
		// {-2, 3, 7} give 8.
		int _MaxId = 0;
		foreach(int _Id in _Texts.Keys)
		{	
			if(_MaxId < _Id)
			{
				_MaxId = _Id;
			}
		}
		return _MaxId + 1;
	}

	//-------------------------------------------------------------------------
	private int GetNextId(int lower, int upper)
	{
		if(_Texts == null)
			Init();

		List<int> _IdsFound = new List<int>();
		foreach(int _Id in _Texts.Keys)
		{
			if(_Id >= lower && _Id <= upper)
			{
				_IdsFound.Add(_Id);
			}
		}


		// Scans upward from lower for the first unused id. For example, ids {10, 11, 13} in 10–20
		// give 12; if every id in the range is taken, counter reaches upper + 1 and the exception
		// follows.
		int counter = lower;
		while(_IdsFound.Contains(counter))
		{
			++counter;
		}

		if(counter > upper)
			throw new InvalidOperationException("No free text id in range " + lower + " - " + upper);

		return counter;
	}

	//-------------------------------------------------------------------------
	public void Edit(int id, string newText)
	{
		Edit(id,_Language,newText);
	}

	//-------------------------------------------------------------------------
	public void Edit(int id, string language, string newText)
	{
		if(_Texts == null)
			Init();
	
		// Finds the text by parsing each id_text in the document. If no id matches, the method
		// returns without any change.
		foreach (XmlNode _Node in _Document.DocumentElement.GetElementsByTagName("id_text"))
		{
			if(Convert.ToInt32(_Node.InnerText) == id)
			{
				XmlNode _Parent = _Node.ParentNode;
				foreach(XmlNode _Child in _Parent.ChildNodes)
				{
					if(_Child.Name == language)
					{
						_Child.InnerText = newText;


						_Texts[id][language] = newText;
						
						_Document.DocumentElement.ChildNodes.Sort(XmlElement.SortByFirstChildInnerText);
						_Document.Save(_XmlPath);
						return;
					}
				}
				// The id exists, but its text element has no child named after this language.
				throw new InvalidOperationException("Syntax error. Language tag not found for lng: " + language);
			}
		}
	}

	//-------------------------------------------------------------------------
	public int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit)
	{
		return Create(localizedText,comment,GetNextId(lowerIdLimit, upperIdLimit));
	}

	//-------------------------------------------------------------------------
	public int Create(string localizedText, string comment, int id)
	{
		if(_Texts == null)
			Init();

		XmlNode _TextNode = _Document.CreateElement("text");
		XmlNode _CommentNode = _Document.CreateElement("comment");
		// id_text is appended first, so it is the first child of the new text element, before the
		// language and comment nodes.
		XmlNode _IdNode = _Document.CreateElement("id_text");
		_IdNode.InnerText = id.ToString();
		_CommentNode.InnerText = comment;
		_TextNode.AppendChild(_IdNode);

		foreach (string _Lng in _Languages)
		{
			XmlNode _LngNode = _Document.CreateElement(_Lng);
			// Only the current language receives the text; the others are stored empty, which Get
			// treats as missing.
			if(_Language == _Lng)
			{
				_LngNode.InnerText = localizedText;
			}
			else
			{
				_LngNode.InnerText = string.Empty;
			}

			_TextNode.AppendChild(_LngNode);
		
		}

		_TextNode.AppendChild(_CommentNode);

		_Document.DocumentElement.AppendChild(_TextNode);
		_Document.DocumentElement.ChildNodes.Sort(XmlElement.SortByFirstChildInnerText);

		_Document.Save(_XmlPath);

		Dictionary<string,string> _TransDict = new Dictionary<string, string>();
		foreach(string _Lng in _Languages)
		{
			if(_Lng == _Language)
			{
				_TransDict.Add(_Lng,localizedText);
			}
			else
			{
				_TransDict.Add(_Lng,string.Empty);
			}
		}
		// A duplicate id makes Add throw here, after the document has already been saved with the
		// new element.
		_Texts.Add(id,_TransDict);
		return id;
	}
}

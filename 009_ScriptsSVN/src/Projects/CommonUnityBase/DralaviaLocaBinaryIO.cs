/*
 * Loads one language's texts from a binary file at Path/Language.dat into an id-to-string map
 * whenever Language is set, and answers lookups from that map. Each record holds an int32 id, a
 * length-prefixed string and one trailing byte. Path must be set before Language. HasLanguage and
 * all creation and editing members throw instead of doing work.
 */
using System.IO;
using System.Collections.Generic;
using System;

//-------------------------------------------------------------------------
public class CDralaviaLocaBinaryIO : CSingleton<CDralaviaLocaBinaryIO>, IDralaviaLocaIOManager
{
	/// <summary>
	/// Static, so it is shared by every instance and read each time Language is assigned.
	/// </summary>
	private static string _Path;

	public static string Path
	{
		get
		{
			return _Path;
		}
		set
		{
			_Path = value;
		}
	}

	//---------------------------------------------------------------------
	public CDralaviaLocaBinaryIO()
	{
		_Texts = new Dictionary<int, string>();
	}

	//-------------------------------------------------------------------------
	private string _Language;
	public string Language
	{
		get
		{
			return _Language;
		}
		set
		{
			_Language = value;
			// The old language's texts are removed first. If opening the file then fails, the map
			// stays empty, but _Language already holds the new name.
			_Texts.Clear();

			FileStream _Reader;
			try
			{
				_Reader = new FileStream(Path + "/" + _Language + ".dat",FileMode.Open, FileAccess.Read);
			}
			catch(Exception _Ex)
			{
				throw new EDralaviaLanguageNotFound("Language "+ _Language + " could not be loaded",_Ex);
                
			}
			BinaryReader _BinReader = new BinaryReader(_Reader);
			// Reads records until the stream ends. BinaryReader.ReadString expects a 7-bit-encoded
			// length prefix. For example, id 5 with text "Hi" takes 8 bytes: 4 for the id, 1 for
			// the length, 2 for the text and 1 skipped byte.
			while(_BinReader.BaseStream.Position < _BinReader.BaseStream.Length)
			{
				int _Id = _BinReader.ReadInt32();
				string _Str = _BinReader.ReadString();
				_BinReader.ReadByte();
				
				// A duplicate id in the file makes Add throw ArgumentException, and the reader is
				// then left open.
				_Texts.Add(_Id,_Str);
			}
			_BinReader.Close();
			
		}
	}

	//-------------------------------------------------------------------------
	public bool HasLanguage(string _Lng)
	{
		throw new System.Exception("HasLanguage not implemented for CDralaviaLocaBinaryIO");
	}

	//-------------------------------------------------------------------------
	private Dictionary<int,string> _Texts;
	public string Get(int id)
	{
		// An unknown id throws KeyNotFoundException; there is no fallback text.
		return _Texts[id];
	}

	//-------------------------------------------------------------------------
	public string Get(int id,object[] args)
	{
		// args fill the {0}, {1}, … placeholders of the stored text.
		return string.Format(_Texts[id],args);
	}

	//-------------------------------------------------------------------------
	public Dictionary<string, string> GetAll(int id)
	{
		throw new System.NotSupportedException();
	}
	
	//-------------------------------------------------------------------------
	public int Create(string comment)
	{
		throw new System.NotSupportedException();
	}
	
	//-------------------------------------------------------------------------
	public int Create(string localizedText, string comment)
	{
		throw new System.NotSupportedException();
	}

	//-------------------------------------------------------------------------
	public int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit)
	{
		throw new System.NotSupportedException();
	}

	//-------------------------------------------------------------------------
	public int Create(string localizedText, string comment, int id)
	{
		throw new System.NotSupportedException();
	}

	//-------------------------------------------------------------------------
	public void Edit(int id, string newText)
	{
		throw new System.NotSupportedException();
	}

	//-------------------------------------------------------------------------
	public void Edit(int id, string language, string newText)
	{
		throw new System.NotSupportedException();
	}
	
}

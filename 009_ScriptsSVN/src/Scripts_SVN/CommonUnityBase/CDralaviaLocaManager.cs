/*
 * Central access point for localized text. A lazily created shared instance holds the current
 * language code and an IDralaviaLocaIOManager chosen by the IO type, binary or XML. Lookups,
 * creation and editing of texts are forwarded to that manager. Setting Language keeps the manager
 * in sync, falling back to the part before '-' when the full code is unknown. The static helpers
 * turn Unity's system language and the system culture into a code such as ger-de, which
 * SetDefaultSystemLanguage applies to the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Dralavia loca manager.
/// </summary>
public class CDralaviaLocaManager
{
	public enum IOType
	{
		BINARY,
		XML,
		XML_FILE = XML
	}
	
	#region Fields (5)

	 static CDralaviaLocaManager instance;
	IDralaviaLocaIOManager _IOManager;
	string _Language = "eng";
	IOType _IOType = IOType.XML;
    /// <summary>
    /// Set by the Language setter for any value starting with jap, and read through
    /// IsLanguageWithoutWhitespace.
    /// </summary>
    bool m_IsLanguageWithoutWhitespace = false;

	#endregion Fields

	#region Properties (4)

	/// <summary>
	/// Windows API import; on platforms without KERNEL32.DLL the call throws, which GetCountryCode
	/// catches.
	/// </summary>
	[DllImport("KERNEL32.DLL")]
	private static extern int GetSystemDefaultLCID();

    public bool IsLanguageWithoutWhitespace
    {
        get
        {
            return m_IsLanguageWithoutWhitespace;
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
            // The whitespace flag is updated on every assignment, even when the language itself
            // does not change.
            if( value.StartsWith( "jap" ) )
            {
                m_IsLanguageWithoutWhitespace = true;
            }
            else
            {
                m_IsLanguageWithoutWhitespace = false;
            }

			if (_Language != value)
			{
	        	CDralaviaDebug.Log("CDralaviaLocaManager Language set to: " + value);
            	if (_IOManager.HasLanguage(value))
            	{
              	  	_Language = value;
            	   	_IOManager.Language = value;
            	}
            	else
            	{
                	// try two letter code
	                string[] splittedLanguage = value.Split('-');
	                // Split returns at least one element, so the part before the first '-' is
	                // stored without another HasLanguage check; for example, ger-de unknown to the
	                // IO manager becomes ger.
	                if (splittedLanguage.Length > 0)
	                {
	                    _Language = splittedLanguage[0];
	                    _IOManager.Language = splittedLanguage[0];
	                }
	            }
            }
        }
    }
    
	public IOType IO
	{
		get
		{
			return _IOType;
		}
		set
		{
			_IOType = value;
			// Changing the IO type replaces the manager immediately and passes it the current
			// language.
			CreateIOManager();
		}
	}
	
	public IDralaviaLocaIOManager IOManager
	{
		get
		{
			return _IOManager;
		}
	}
	
	#endregion Properties

	#region Constructors (2)

	static CDralaviaLocaManager()
	{
		// set static attributes
	}
	
	/// <summary>
	/// The constructor creates the IO manager for the default XML type and eng, so _IOManager is
	/// set before Language or any Get is used.
	/// </summary>
	public CDralaviaLocaManager()
	{
		// instance attributes
		CreateIOManager();
	}

	#endregion Constructors

	#region Methods (13)

	// Public Methods (9) 

	public static CDralaviaLocaManager GetInstance()
	{
		if (instance==null)
		{
	  		instance = new CDralaviaLocaManager();
		}
		return instance;
	}
	public bool HasLanguage(string _Language)
    {
        return _IOManager != null && _IOManager.HasLanguage(_Language);
    }
	
	/// <summary>
	/// Ermittelt dynamisch eine entsprechende IO-Managener Instanz
	/// </summary>
	private void CreateIOManager()
	{
		// Both IO managers are shared instances. XML_FILE has the value of XML and reaches that
		// case; any other value throws NotSupportedException.
		switch (_IOType)
		{
	    case IOType.BINARY:
			_IOManager = CSingleton< CDralaviaLocaBinaryIO >.GetInstance();
			_IOManager.Language = _Language;
	    	break;
	  	case IOType.XML:
			_IOManager = CDralaviaLocaXmlIO.GetInstance();
			_IOManager.Language = _Language;
	    	break;
	  	default:
    		throw new NotSupportedException();
	  	}
	}
	
	public string Get(int _tableID)
	{
		return _IOManager.Get(_tableID);
	}
	
	/// <summary>
    /// recieve localized string and format it
    /// <para>Note: Exceptions will be only handled by CDralaviaLocaTag? </para>
    /// </summary>
    /// <param name="id"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public string Get(int id, params object[] args)
    {
    	return _IOManager.Get (id, args);
    }
    
    public string Get(int id, object arg)
    {
    	// Wraps the single argument in an array so that it reaches the params overload as one
    	// format argument.
    	return this.Get(id, new object[]{arg});
    }

    public Dictionary<string, string> GetAll(int id)
    {
		return _IOManager.GetAll (id);    
    }

    /// <summary>
    /// creates a string with the given ID and taht text (LATER USED KEY FROM TEXTID ENUM IN LOCAS)
    /// </summary>
    /// <param name="localizedText"></param>
    /// <param name="comment"></param>
    /// <returns></returns>
    public int CreateEmpty(string comment)
    {
    	return _IOManager.Create (comment);
    }
    
    public int Create(string localizedText, string comment)
    {
    	return _IOManager.Create(localizedText, comment);
    }
    
    /// <summary>
    /// creates a string with the given ID in the given range 
    /// </summary>
    /// <param name="localizedText"></param>
    /// <param name="comment"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public int Create(string localizedText, string comment, int lower, int upper)
    {
    	return _IOManager.Create (localizedText, comment, lower, upper);
    }
    
    /// <summary>
    /// changes the string and resolves the ID by the old string
    /// </summary>
    /// <param name="language"></param>
    public void Edit(int id, string newText)
    {
        _IOManager.Edit(id, newText);
    }
    
	public void Edit(int id, string language, string newText)
	{
		_IOManager.Edit (id, language, newText);
	}
	
	// Static Public Methods (4) 

	public static SystemLanguage GetSystemLanguage()
	{
		return Application.systemLanguage;
	}
	
    public static string GetLanguageDRALAVIA(SystemLanguage systemLanguage)
    {
        string language = "eng";
		// Maps Unity's SystemLanguage to the three-letter codes used here. Dutch and Turkish are
		// handled in the inner switch, and every other language yields eng.
		switch (systemLanguage)
        {
	        case SystemLanguage.French:
	            language = "fre";
	            break;
	        case SystemLanguage.German:
	            language = "ger";
	            break;
	        case SystemLanguage.Italian:
	            language = "ita";
	            break;
	        case SystemLanguage.Spanish:
	            language = "spa";
	            break;
	        case SystemLanguage.Japanese:
	            language = "jap";
	            break;
	        case SystemLanguage.Russian:
	            language = "rus";
	            break;
	        case SystemLanguage.Portuguese:
	            language = "por";
	            break;
	        case SystemLanguage.Polish:
	            language = "pol";
	            break;
	        case SystemLanguage.Greek:
	            language = "gre";
	            break;
        	default:
				switch (systemLanguage)
		        {
		        case SystemLanguage.Dutch:
		            language = "dut";
		            break;
		        case SystemLanguage.Turkish:
		            language = "tur";
		            break;
		        default:
		            language = "eng";
		            break;
		        }
		        break;
        }
        return language;
    }

    /// <summary>
    /// Ermittelt in einer Plattformropusten Art und weiße das Land des Systems.
    /// 
    /// </summary>
    /// <returns></returns>
    public static string GetCountryCode()
    {
    	string result = string.Empty;
    	
    	if( CDralaviaAppInfo.IsInEditor() )
    	{
    		result = "de";
    	}
    	
        try
        {
			// The culture comes from the system default LCID, and the result is its two-letter ISO
			// language name, so a German Windows system gives de.
			int lLcid = GetSystemDefaultLCID();
            CDralaviaDebug.Log("Detected lcid: " + lLcid);
            CultureInfo ci = new CultureInfo(lLcid);
           	result = ci.TwoLetterISOLanguageName;
            if (result != null)
                CDralaviaDebug.Log("Detected system country code is: " + result);
        }
        catch (Exception)
        {
            // Any failure, such as the import being unavailable, yields en.
            CDralaviaDebug.Log("Could not obtain system country settings. Default to 'en'");
            result = "en";
        }

        // An empty name is replaced by en, and the returned code is always lowercased.
        if( result == string.Empty )
        {
    		result = "en";
        }
        
        return result.ToLowerInvariant();
    }
    
	public static void SetDefaultSystemLanguage()
    {
        SystemLanguage systemLanguage = GetSystemLanguage();
        // Example: SystemLanguage.German on a German system gives ger-de; if the IO manager lacks
        // ger-de, the Language setter stores ger.
        CDralaviaLocaManager.GetInstance().Language = GetLanguageDRALAVIA(systemLanguage) + "-" + GetCountryCode();
    }

    public static string GetDefaultSystemLanguage()
    {
		SystemLanguage systemLanguage = GetSystemLanguage();
        return GetLanguageDRALAVIA(systemLanguage) + "-" + GetCountryCode();
    }

	#endregion Methods
}

/*
 * Loads assets and XML documents. LoadFile and LoadFileAsync act only in Resources mode. They turn
 * a full asset path into the form Resources.Load expects via TrimResourcesPath, and they log any
 * exception to the IO channel instead of throwing. The LoadXmlFile overloads chain down to one
 * that builds a Dralavia.Xml.XmlDocument and loads it. TrimXMLText strips anything before the
 * first '<' of an XML string.
 */
using UnityEngine;
using System.Xml;

using System.IO;
using System.Text;

public class CDralaviaFileLoader : CSingleton< CDralaviaFileLoader >
{
	public enum LoadMode
	{
		Resources,
		WWW,
		Default = Resources,
		LM_RESOURCES = Resources,
	};
	
	public T LoadFile< T >( LoadMode _loadMode, string _filename, System.Type _type ) where T : UnityEngine.Object
	{
		T lResult = null;
		// WWW mode has no branch, so it returns null.
		if( _loadMode == LoadMode.Resources )	
		{
			TrimResourcesPath( ref _filename ); 
			
			try
			{			
				// Resources.Load gives null for a missing asset; an asset of the wrong type makes
				// the cast throw, which is logged, and null is returned.
				lResult = (T)Resources.Load( _filename, _type );
			}
			catch( System.Exception ex )
			{
				CDralaviaDebug.LogError( ex.ToString(), CDralaviaLogType.IO );
			}
		}
	
		return lResult;
	}
	
	public ResourceRequest LoadFileAsync( LoadMode _loadMode, string _filename, System.Type _type )
	{	
		ResourceRequest lResult = null;
		if( _loadMode == LoadMode.Resources )	
		{
			TrimResourcesPath( ref _filename ); 
			
			try
			{			
				lResult = Resources.LoadAsync( _filename, _type );
			}
			catch( System.Exception ex )
			{
				CDralaviaDebug.LogError( ex.ToString(), CDralaviaLogType.IO );
			}
		}
		
		return lResult;
	}
	
	public Dralavia.Xml.XmlDocument LoadXmlFile( string _filePath )
	{
		CDralaviaDebug.LogError("WARNING: Unkomprimierte XML-Daten werden geladen");
		return LoadXmlFile( _filePath, false );
	}
	
	public Dralavia.Xml.XmlDocument LoadXmlFile( string _filePath, bool binaryAndCompress )
	{
		return LoadXmlFile( _filePath, binaryAndCompress, null );
	}
	    
	public Dralavia.Xml.XmlDocument LoadXmlFile( string _filePath, bool binaryAndCompress, System.Action<Dralavia.Xml.XmlDocument> _OnParsed )
	{		
		Dralavia.Xml.XmlDocument xmlDoc = new Dralavia.Xml.XmlDocument( _OnParsed );
		
		try
		{
			// File is not decompressed and not binarized
			if (binaryAndCompress)
			{
				xmlDoc.Load( _filePath, true, true );		
			}
			// File is decompressed and binarized
			else
			{
				xmlDoc.Load( _filePath, false, false );
			}		
		}
		catch( System.Exception ex )
		{
			CDralaviaDebug.LogError( ex.ToString(), CDralaviaLogType.IO );
		}
	
		// The document is returned even when Load threw, after the exception has been logged.
		return xmlDoc;
	}
	
	public string GetAbsoluteResourcesPath()
	{
		return GetAbsoluteResourcesPath( string.Empty );
	}
	
	public string GetAbsoluteResourcesPath( string _filename )
	{
		if (Application.platform == RuntimePlatform.Android)
			return "jar:file://" + Application.dataPath + "!/Assets/Resources/" + _filename;
	
		return Application.dataPath + "/Resources/"+ _filename;
	}	
    
	// Unity wanted to have no file endings and only slashes after the resources path
	// This function make sthis for the provided path
	private void TrimResourcesPath( ref string _path )
	{
		if( _path != null )
		{
			string[] restSplit = _path.Split((char)'/');
   
			// Keeps the index of the last segment equal to "resources" in any letter case; with
			// none, -1 keeps every segment. Example: Assets/Resources/Ui/star.big.png gives
			// Ui/star.big, since only the final extension is dropped.
			int lResourcesIndex = -1;
			for( int i = 0; i < restSplit.Length; ++i )
			{
				restSplit[i].Trim((char)'/');
				if( restSplit[i].ToLower() == "resources" )
				{
					lResourcesIndex = i;
				}
			}

			string lPath = string.Empty;

			for( int i = 0; i < restSplit.Length; ++i )
			{
				// alles nach resources
				if( i > lResourcesIndex )
				{
					if( i < restSplit.Length-1 )	// ein kleiner Hack :)
					{
						lPath += restSplit[i] + "/";
					}
					else
					{
						string[] rest2 = restSplit[i].Split((char)'.');
						
						if( rest2 != null )
						{
							lPath += rest2[0];
							
							for( int j = 1; j < rest2.Length-1; ++j )
							{
								lPath += "." + rest2[j];
							}
						}
					}
				}
			}
			
			_path = lPath;
		}
	}
	
	//////////////////////////XML////////////////////////////
	 
	public static string TrimXMLText(string _xmlString)
	{
		string result = string.Empty;
		
		if( _xmlString != null )
		{
			// Start der XML finden
			int xmlStart = 0;
			System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
			
			byte[] stringAsBytes = utf8.GetBytes( _xmlString );
			for( int i = 0; i < stringAsBytes.Length; ++i )
			{
				if( stringAsBytes[i] == '<' )
				{
					xmlStart = i;
					break;
				}
			}
			
			// Example: a string starting with the BOM character encodes to EF BB BF before '<', so
			// xmlStart is 3 and those bytes are cut. If '<' is the first byte or absent, the input
			// is returned unchanged; null input gives an empty string.
			if( xmlStart > 0 )
			{ 
				byte[] xmlAsBytes = new byte[stringAsBytes.Length - xmlStart];
				for( int i = 0; i < xmlAsBytes.Length; ++i )
				{
					xmlAsBytes[i] = stringAsBytes[i+xmlStart];
				}
				result = utf8.GetString( xmlAsBytes );
			}
			else
			{
				result = _xmlString;
			}
		}
		
		return result;
	}
}

/*
 * Generates thin wrapper scripts for classes marked with this attribute. IterateExecutingAssembly
 * scans every type in every loaded assembly and calls CreateScript for each marked class. It
 * refreshes the asset database through CDralaviaDllHelper once at least one file was written.
 * CreateScript writes Wrappers/<namespace>/Wrapper<Class>.cs under Application.dataPath,
 * containing a class that derives from the marked type.
 */
using UnityEngine;
using System;
using System.IO;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false,Inherited=false)]
public class dralaviaCreateWrapperAttribute : Attribute
{
	public dralaviaCreateWrapperAttribute()
	{
	}
	
	public bool CreateScript( Type _WrapperFor )
	{
		bool result = true;
		
		bool bCreated = false;
		
		if( _WrapperFor != null )
		{
			string lClassName = _WrapperFor.ToString();
			string lClassNameClipped = null;
			string lNameSpace = null;
			
			// The namespace is everything before the last dot of the type's full name. Example:
			// Game.Ui.CButton gives folder Wrappers/Game.Ui/, file WrapperCButton.cs and class
			// WrapperCButton : Game.Ui.CButton.
			int lLastDot = lClassName.LastIndexOf('.');
			
			// Diese Überprüfung ist auf jeden Fall zwingend notwendig da die Klasse sonst evtl in den falschen Unterordner geschrieben wird
			if(lLastDot >= 0)
			{
				lNameSpace = lClassName.Substring(0,lLastDot);
				lClassNameClipped = lClassName.Substring(lLastDot + 1);
			}
			else
			{	
				CDralaviaDebug.LogError("Creation of wrapper class: namespace missing");
				return false;
			}

			string lAssetsPath       = UnityEngine.Application.dataPath;
			string lWrapperPath      = lAssetsPath + "/Wrappers/" + lNameSpace + "/";	
			string lWrapperScriptFilePath = lWrapperPath + "Wrapper" + lClassNameClipped + ".cs";
			
			if( !Directory.Exists( lWrapperPath ) )
			{
				Directory.CreateDirectory( lWrapperPath );
			}
			
			string content = "using UnityEngine;\n";
			content += "using System.Collections;\n";
			content += "\n";
			content += "public class Wrapper" + lClassNameClipped + " : " + lNameSpace + "." + lClassNameClipped + "\n";
			content += "{}\n";
			
			bool bRecreateWrapperFile = true;
			// Prüfe ob das File bereits existiert
			if( File.Exists( lWrapperScriptFilePath ) )
			{	
				StreamReader lReader = new StreamReader( lWrapperScriptFilePath );
				
				string lRead = lReader.ReadToEnd();
				
				// An existing file whose text equals the generated content is left untouched, so
				// it does not trigger a refresh.
				if( lRead == content )
				{
					bRecreateWrapperFile = false;
				}
				
				lReader.Close();
			}
			
			// Erstelle das Script wenn es noch nicht vorhanden / oder geändert worden ist
			if( bRecreateWrapperFile )
			{	
				CDralaviaDebug.Log("(Re-)Creating Wrapper: " + lClassNameClipped + ".cs");		
				
				StreamWriter lWritter = new StreamWriter( lWrapperScriptFilePath );
				if( lWritter != null )
				{
					lWritter.Write( content );
					lWritter.Close();
					
					// result is always true here, so bCreated becomes true exactly when a file was
					// written.
					bCreated |= result;
				}
			}
		}
		
		// Returns false for a null type, a missing namespace or an unchanged file.
		return bCreated;
	}
	
	public static void IterateExecutingAssembly()
	{
		dralaviaCreateWrapperAttribute lAttr;
		
		// Das Flag, das angibt das eine Regeneration der Wrapper-Ordner benötigt wird 
		bool bCreatedWrapper = false;
		
		foreach( System.Reflection.Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies() )
		{
			if( lAssembly != null )
			{
				foreach( System.Type lType in lAssembly.GetTypes() )
				{
					// Because the attribute is declared with Inherited=false, only classes marked
					// directly are found, not their subclasses.
					foreach( System.Attribute attr in lType.GetCustomAttributes( true ) )
					{
						lAttr = attr as dralaviaCreateWrapperAttribute;
									
						if( lAttr != null )
						{
							bCreatedWrapper |= lAttr.CreateScript( lType );
						}
					}
				}
			}
		}
		
		if( bCreatedWrapper )
		{
			// Without the editor assembly this refresh does nothing.
			CSingleton< CDralaviaDllHelper >.GetInstance().AssetDatabaseRefresh();
		}
	}
}

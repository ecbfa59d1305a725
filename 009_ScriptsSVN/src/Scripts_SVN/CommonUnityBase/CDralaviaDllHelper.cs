/*
 * Gives runtime code access to editor-only asset-database operations without referencing the
 * editor assembly at compile time. GetAssembly finds and caches a loaded assembly whose name
 * contains PRG_CommonUnityEditor. Each public method then asks that assembly to create an instance
 * of the global type CDralaviaAssetDBAccess, casts it to CDralaviaAssetDBAccessBase and forwards
 * the call. When the assembly or the type is absent, or the type does not derive from the base
 * class, the method returns a default value instead of throwing.
 */
using System;
using System.Reflection;

using UnityEngine;

/// <summary>
/// Liegt in genau in zwei Instanzen vor. Im Editor-Projekt und in Download-Manager
/// </summary>
public class CDralaviaDllHelper : CSingleton< CDralaviaDllHelper >
{
	private Assembly m_Dll;
	
	public enum ReplacePrefabOptions
	{
		Default = 0,
		ConnectToPrefab = 1,
		ReplaceNameBased = 2
	}
	
	public Assembly GetAssembly()
	{
		// Only a successful search is cached; while no matching assembly is loaded, m_Dll stays
		// null and each call scans all loaded assemblies again.
		if( m_Dll == null )
		{
			foreach( Assembly dll in AppDomain.CurrentDomain.GetAssemblies() )
			{
				// Assembly.ToString returns the full display name (name, version, culture, key
				// token), so the substring test also matches longer names containing it, and the
				// first match in load order wins.
				string assemblyName = dll.ToString();
				if( assemblyName.Contains( "PRG_CommonUnityEditor" ) )
				{
					m_Dll = dll;
					break;
				}
			}
		}
		
		return m_Dll;
	}
	
	public string GUIDToAssetPath( string aGUID )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			// A new instance is created on every call and nothing is kept between calls.
			// CreateInstance looks the type up by its full name, so it must sit in the global
			// namespace with a public parameterless constructor. The as-cast turns a type that
			// does not derive from the base class into null.
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.GUIDToAssetPath(aGUID);
			}
		}
		
		// The fallback when the editor side is unavailable is null, unlike the base class, which
		// returns string.Empty.
		return null;
	}
	
	public string GetAssetPath( UnityEngine.Object aObject )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.GetAssetPath(aObject);
			}
		}
		
		return null;
	}
	
	public string AssetPathToGUID( string aAssetPath )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.AssetPathToGUID(aAssetPath);
			}
		}
		
		return null;
	}	
	
	public void AssetDatabaseRefresh()
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				db.AssetDataBaseRefresh();
			}
		}
	}
	
	public string GenerateUniqueAssetPath( string _s )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.GenerateUniqueAssetPath( _s );
			}
		}
		
		// Here the fallback is string.Empty rather than null as in the other string lookups.
		return string.Empty;
	}
	
	public virtual bool DeleteAsset( string _Asset )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.DeleteAsset( _Asset );
			}
		}
		
		// Reports false when the editor side is missing, the same as "nothing deleted".
		return false;
	}
	
	public virtual GameObject FindValidUploadPrefabInstanceRoot( GameObject _go )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.FindValidUploadPrefabInstanceRoot( _go );
			}
		}
		
		return null;
	}
	
	public virtual UnityEngine.Object GetPrefabParent( GameObject _go )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.GetPrefabParent( _go );
			}
		}
		
		return null;
	}
	
	public virtual GameObject ReplacePrefab( GameObject _go0, UnityEngine.Object _TargetPrefab, ReplacePrefabOptions _Options )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				// The enum is passed as its integer value because the base-class signature takes
				// an int: Default 0, ConnectToPrefab 1, ReplaceNameBased 2.
				return db.ReplacePrefab( _go0, _TargetPrefab, (int)_Options );
			}
		}
		
		return null;
	}
	
	public void CreateAsset( UnityEngine.Object _Asset, string _Path )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				db.CreateAsset( _Asset, _Path );
			}
		}
	}
	
	public void EditorUtilitySetDirty( UnityEngine.Object _Object )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				db.SetDirty( _Object );
			}
		}
	}
	
	public void EditorApplicationSetPause( bool _bPause )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				db.SetPause( _bPause );
			}
		}
	}
	
	public UnityEngine.Object LoadAssetAtPath( string path, System.Type t )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.LoadAssetAtPath( path, t );
			}
		}
		
		return null;
	}
	
	public string GetEditorPrefsString( string key, string def )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.GetEditorPrefsString( key, def );
			}
		}
		
		// Without the editor side the result is null, not the def argument.
		return null;
	}
	
	public UnityEngine.Object InstantiatePrefab( UnityEngine.Object target )
	{
		Assembly dll = GetAssembly();
		
		if (dll != null)
		{
			CDralaviaAssetDBAccessBase db = dll.CreateInstance("CDralaviaAssetDBAccess") as CDralaviaAssetDBAccessBase;
			
			if (db != null)
			{
				return db.InstantiatePrefab( target );
			}
		}
		
		return null;
	}
}

/*
 * Defines the overridable asset-database and editor operations. CDralaviaDllHelper calls them on
 * an instance of a type named CDralaviaAssetDBAccess, which it creates from the editor assembly.
 * Every method here is a placeholder: lookups return an empty string, null or false, and actions
 * do nothing. Code running where no such subclass is loaded therefore gets harmless defaults.
 */
using System;
using UnityEngine;

/// <summary>
/// Dralavia asset DB access base.
/// </summary>
public class CDralaviaAssetDBAccessBase
{
	public virtual string GUIDToAssetPath( string aGUID )
	{
		return string.Empty;
	}
	
	public virtual string GetAssetPath( UnityEngine.Object aObject )
	{
		return string.Empty;
	}
	
	public virtual string AssetPathToGUID( string aAssetPath )
	{
		return string.Empty;
	}
	
	public virtual void AssetDataBaseRefresh()
	{
		
	}
	
	public virtual string GenerateUniqueAssetPath( string _s )
	{
		return string.Empty;
	}
	
	public virtual bool DeleteAsset( string _Asset )
	{
		return false;
	}
	
	public virtual GameObject FindValidUploadPrefabInstanceRoot( GameObject _go )
	{
		return null;
	}
	
	public virtual UnityEngine.Object GetPrefabParent( GameObject _go )
	{
		return null;
	}
	
	/// <summary>
	/// _Options carries the integer value of CDralaviaDllHelper.ReplacePrefabOptions (0, 1 or 2),
	/// cast by the caller.
	/// </summary>
	public virtual GameObject ReplacePrefab( GameObject _go0, UnityEngine.Object _TargetPrefab, int _Options )
	{
		return null;
	}
	
	public virtual void CreateAsset( UnityEngine.Object _asset, string _path )
	{
		
	}
	
	public virtual void SetDirty( UnityEngine.Object _Object )
	{
	}
	
	public virtual void SetPause( bool _bPause )
	{
	}
	
	public virtual UnityEngine.Object LoadAssetAtPath( string path, System.Type t )
	{
		return null;
	}
	
	public virtual string GetEditorPrefsString( 
		string key, 
		string def
		)
	{
		// Returns an empty string rather than def when not overridden.
		return string.Empty;				
	}
	
	public virtual UnityEngine.Object InstantiatePrefab( UnityEngine.Object target )
	{
		return null;
	}
	
}

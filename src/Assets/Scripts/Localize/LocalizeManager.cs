using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text tables by group. A group comes from the bundle "localize/<group>" (a TextAsset named <group>),
/// else from Resources "Localize/<group>". Table: one "KEY<TAB>text" line per key, "\n" written as \n.
/// A missing key gives the key itself. One table per group whatever the language.
/// </summary>
public static class LocalizeManager
{
	private const string UiGroup = "ui";

	private static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// The built-in "ui" table (before the bundles can be had)
	/// </summary>
	public static void LoadFromResources()
	{
		LoadResources( UiGroup );
	}

	/// <summary>
	/// Loads the group from its bundle (Resources when the bundle can't be had), then onLoaded
	/// </summary>
	public static void Load( string group, Action onLoaded )
	{
		if( IsLoaded( group ) )
		{
			if( onLoaded != null ) { onLoaded(); }
			return;
		}
		AssetBundles.Manager.StartCoroutineByInstance( _Load( group, onLoaded ) );
	}

	public static void Unload( string group )
	{
		if( group != null ) { tables.Remove( group ); }
	}

	public static bool IsLoaded( string group )
	{
		return group != null && tables.ContainsKey( group );
	}

	public static string GetUi( string key )
	{
		return Get( UiGroup, key );
	}

	public static string Get( string group, string key )
	{
		Dictionary<string, string> table;
		string text;
		if( key != null && group != null && tables.TryGetValue( group, out table ) && table.TryGetValue( key, out text ) )
		{
			return text;
		}
		return key;
	}

	// one table per group: the language is not used
	public static string Get( string group, string key, string language )
	{
		return Get( group, key );
	}

	private static IEnumerator _Load( string group, Action onLoaded )
	{
		string bundleName = AssetBundles.Utility.GetLocalizeAssetBundleName( group );
		var ope = AssetBundles.Manager.LoadAsset( bundleName, group, typeof( TextAsset ) );
		yield return ope;

		Dictionary<string, string> table = null;
		if( ope.Error == AssetBundles.AssetBundleError.None )
		{
			TextAsset asset = ope.GetAsset<TextAsset>();
			if( asset != null ) { table = Parse( asset.text ); }
			AssetBundles.Manager.UnloadAsset( bundleName );
		}

		if( table != null && table.Count > 0 ) { tables[group] = table; }
		else { LoadResources( group ); }

		if( onLoaded != null ) { onLoaded(); }
	}

	private static void LoadResources( string group )
	{
		TextAsset asset = Resources.Load<TextAsset>( "Localize/" + group );
		if( asset != null ) { tables[group] = Parse( asset.text ); }
		else { Debug.LogWarning( "LocalizeManager: no table " + group ); }
	}

	private static Dictionary<string, string> Parse( string text )
	{
		var table = new Dictionary<string, string>();
		if( string.IsNullOrEmpty( text ) ) { return table; }

		foreach( string raw in text.TrimStart( '\uFEFF' ).Split( '\n' ) )
		{
			string line = raw.TrimEnd( '\r' );
			int tab = line.IndexOf( '\t' );
			if( tab <= 0 ) { continue; }
			table[line.Substring( 0, tab )] = line.Substring( tab + 1 ).Replace( "\\n", "\n" );
		}
		return table;
	}
}

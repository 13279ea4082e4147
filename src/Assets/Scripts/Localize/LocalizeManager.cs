using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text tables by group and language. A group comes from the bundle "localize/<group>_<language>" (a TextAsset named <group>)
/// of UserData.Language; Resources "Localize/<group>" is the table (whatever the language) while that one isn't loaded.
/// Table: one "KEY<TAB>text" line per key, "\n" written as \n. A missing key gives the key itself.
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
		if( group != null ) { tables.Remove( AssetBundles.Utility.GetLocalizeAssetBundleName( group, Language ) ); }
	}

	public static bool IsLoaded( string group )
	{
		return group != null && tables.ContainsKey( AssetBundles.Utility.GetLocalizeAssetBundleName( group, Language ) );
	}

	public static string GetUi( string key )
	{
		return Get( UiGroup, key );
	}

	public static string Get( string group, string key )
	{
		return Get( group, key, Language );
	}

	public static string Get( string group, string key, string language )
	{
		Dictionary<string, string> table;
		string text;
		if( key != null && group != null && ( tables.TryGetValue( AssetBundles.Utility.GetLocalizeAssetBundleName( group, language ), out table ) || tables.TryGetValue( group, out table ) ) && table.TryGetValue( key, out text ) )
		{
			return text;
		}
		return key;
	}

	private static string Language { get { return UserData.Language.ToString(); } }

	private static IEnumerator _Load( string group, Action onLoaded )
	{
		string bundleName = AssetBundles.Utility.GetLocalizeAssetBundleName( group, Language );
		var ope = AssetBundles.Manager.LoadAsset( bundleName, group, typeof( TextAsset ) );
		yield return ope;

		Dictionary<string, string> table = null;
		if( ope.Error == AssetBundles.AssetBundleError.None )
		{
			TextAsset asset = ope.GetAsset<TextAsset>();
			if( asset != null ) { table = Parse( asset.text ); }
			AssetBundles.Manager.UnloadAsset( bundleName );
		}

		if( table != null && table.Count > 0 ) { tables[bundleName] = table; }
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

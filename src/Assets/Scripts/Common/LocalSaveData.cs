/*
 * Subclasses supply the key and the path. Load decrypts the file with Crypt.TripleDES and overlays
 * the JSON onto this object; any failure gives false with a warning. Save serializes the object,
 * and Write encrypts that JSON to the path.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// TripleDES で暗号化した JSON をローカルファイルに保存する
/// </summary>
[Serializable]
public abstract class LocalSaveData
{
	protected abstract string TDESKEY { get; }
	protected abstract string SavePath { get; }

	public bool Load()
	{
		var path = SavePath;
		if( !File.Exists( path ) ) { return false; }
		try
		{
			var json = System.Text.Encoding.UTF8.GetString( Crypt.TripleDES.Decrypt( TDESKEY, File.ReadAllBytes( path ) ) );
			// Overwrites only the fields present in the JSON; the others keep their current
			// values.
			JsonUtility.FromJsonOverwrite( json, this );
			return true;
		}
		catch( Exception e )
		{
			Debug.LogWarning( "LocalSaveData load failed: " + path + " " + e.Message );
			return false;
		}
	}

	public void Save()
	{
		Write( JsonUtility.ToJson( this ) );
	}

	protected void Write( string json )
	{
		var path = SavePath;
		Directory.CreateDirectory( Path.GetDirectoryName( path ) );
		File.WriteAllBytes( path, Crypt.TripleDES.Encrypt( TDESKEY, json ) );
	}
}

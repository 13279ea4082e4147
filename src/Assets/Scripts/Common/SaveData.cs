/*
 * Encrypted save under persistentDataPath/FileName. Its Save writes the SetCache snapshot when one
 * exists, and otherwise the current state.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// ファイル名で保存するセーブデータ。SetCache した時点の内容を Save で書き出す
/// </summary>
[Serializable]
public abstract class SaveData : LocalSaveData
{
	[NonSerialized] private string cache;

	public string FileName { get; set; }

	protected override string TDESKEY { get { return "ADV_SAVE_DATA_TDES_KEY"; } }
	protected override string SavePath { get { return Path.Combine( Application.persistentDataPath, FileName ); } }

	public void SetCache()
	{
		cache = JsonUtility.ToJson( this );
	}

	/// <summary>
	/// This hides the base Save, so calls through a LocalSaveData reference ignore the snapshot.
	/// The snapshot also stays after writing, until SetCache or Delete.
	/// </summary>
	public new void Save()
	{
		Write( cache ?? JsonUtility.ToJson( this ) );
	}

	public void Delete()
	{
		cache = null;
		if( File.Exists( SavePath ) ) { File.Delete( SavePath ); }
	}
}

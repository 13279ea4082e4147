/*
 * Tests local save data round-trips. Test_SaveData keeps an int, a string-to-int dictionary and an
 * int list. Before serialization it flattens the dictionary into two parallel serialized lists,
 * and after deserialization it rebuilds the dictionary from them. Test_LocalSaveData loads the
 * data, logs it, changes it and saves it again, so the data grows by one step per run.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

[Serializable]
public class Test_SaveData : LocalSaveData, ISerializationCallbackReceiver
{
	public int val_int = 0;

	// 辞書型テスト用
	[SerializeField]
	List<string> dicKeys;
	/// <summary>
	/// The key and value lists are paired by index and hold data only while serialization runs.
	/// </summary>
	[SerializeField]
	List<int> dicValues;

	/// <summary>
	/// 鍵文字列
	/// </summary>
	protected override string TDESKEY { get { return "YOUR_TDES_KEY_PLACEHOLDER"; } }

	/// <summary>
	/// パス
	/// </summary>
	protected override string SavePath
	{
		get { return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "save_data.dat"); }
	}

	// 辞書型テスト用
	public Dictionary<string, int> dic = new Dictionary<string, int>();
	public List<int> list = new List<int>();

	public void OnBeforeSerialize()
	{
		// Fills dicKeys and dicValues from dic so they can be serialized.
		Json.Utility.DictionaryToList(dic, out dicKeys, out dicValues);
	}

	public void OnAfterDeserialize()
	{
		dic = Json.Utility.ListToDictionary(dicKeys, dicValues);
		// The lists are cleared once the dictionary is rebuilt; the next OnBeforeSerialize fills
		// them again.
		dicKeys.Clear();
		dicValues.Clear();
	}
}

public class Test_LocalSaveData : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start () {
		Test_SaveData data = new Test_SaveData();
		data.Load();

		foreach(var kvp in data.dic)
		{
			Debug.LogFormat("Key:{0}, Value:{1}", kvp.Key, kvp.Value);
		}
		foreach(var item in data.list.Select((v, i) => new { V = v, I = i }))
		{
			Debug.LogFormat("Index:{0}, Value:{1}", item.I, item.V);
		}

		// From val_int 0 with an empty dic and list, one run gives val_int 1, "hoge" 2 and list
		// [1]; the next gives 2, 4 and [1, 2].
		data.val_int++;
		if(!data.dic.ContainsKey("hoge"))
		{
			data.dic["hoge"] = 0;
		}
		data.dic["hoge"] += 2;
		data.list.Add(data.val_int);
		
		data.Save();
		yield break;
	}
}

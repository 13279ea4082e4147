/*
 * Holds parameters shared across books, keyed by code. Unity serialization cannot store a
 * Dictionary, so OnBeforeSerialize flattens it into parallel key and value lists and
 * OnAfterDeserialize rebuilds it. Manager wraps one GlobalData and calls SetCache after every
 * change. Load and Save go through SaveData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Adv.Data.Global
{
    /// <summary>
    /// 作品をまたぐ（ゲーム全体の）パラメータ
    /// </summary>
    [System.Serializable]
    public class GlobalData : SaveData, ISerializationCallbackReceiver
    {
        [SerializeField] private List<string> dicKeys;
        [SerializeField] private List<Book.BookData.Data> dicValues;

        public Dictionary<string, Book.BookData.Data> parameters = new Dictionary<string, Book.BookData.Data>();

        public void OnBeforeSerialize()
        {
            Json.Utility.DictionaryToList(parameters, out dicKeys, out dicValues);
        }

        public void OnAfterDeserialize()
        {
            parameters = Json.Utility.ListToDictionary(dicKeys, dicValues);
        }
    }

    public class Manager
    {
        /// <summary>
        /// The file name is the MD5 hash of a fixed string, so every Manager uses the same file.
        /// </summary>
        GlobalData data = new GlobalData() { FileName = Crypt.MD5.Hash("global_data") };

        public bool Load()
        {
            return data.Load();
        }

        public void Save()
        {
            data.Save();
        }

        public void Overwrite(Network.Api.BookStartChapter.GameParameter[] parameters)
        {
            // Replaces each listed code's entry and leaves unlisted codes as they are. If a code
            // appears twice, the later entry wins. A null array throws.
            foreach (var p in parameters)
            {
                data.parameters[p.code] = new Book.BookData.Data() { id = p.id, code = p.code, name = p.name, value = p.value };
            }
            data.SetCache();
        }

        public int GetParameter(string code)
        {
            Book.BookData.Data d = null;
            // An unknown code reads as 0.
            return data.parameters.TryGetValue(code, out d) ? d.value : 0;
        }

        public void SetParameter(string code, int value)
        {
            Book.BookData.Data d = null;
            // A missing code gets a new entry that carries only its code and value.
            if (!data.parameters.TryGetValue(code, out d))
            {
                d = new Book.BookData.Data() { code = code };
                data.parameters[code] = d;
            }
            d.value = value;
            data.SetCache();
        }

        public string GetName(string code)
        {
            Book.BookData.Data d = null;
            // An unknown code returns the code itself as its name.
            return data.parameters.TryGetValue(code, out d) ? d.name : code;
        }
    }
}

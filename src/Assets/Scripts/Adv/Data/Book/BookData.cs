/*
 * Holds the book-level save state: a free-form parameter table plus the custom character and name
 * records. ToBookValue packs the two records into key/value pairs whose values are JSON, and
 * OverwriteBookValue rebuilds them from such pairs, keyed by the same two constants. Unity
 * serialization calls OnBeforeSerialize and OnAfterDeserialize so that the parameters dictionary
 * survives a save as two parallel lists.
 */
using Json;
using Network.Api;
using System.Collections.Generic;
using UnityEngine;

namespace Adv.Data.Book
{
    [System.Serializable]
    public class BookData : SaveData, ISerializationCallbackReceiver
    {
        const string BookValueKey_CustomChara = "custom_chara";
        const string BookValueKey_Name = "name";

        /// <summary>
        /// シリアライズ用ディクショナリキーのリスト
        /// </summary>
        [SerializeField] private List<string> dicKeys;

        /// <summary>
        /// シリアライズ用ディクショナリ値のリスト
        /// </summary>
        [SerializeField] private List<Data> dicValues;

        /// <summary>
        /// Unity's serializer does not store this dictionary directly; it reaches the save only
        /// through dicKeys and dicValues.
        /// </summary>
        public Dictionary<string, Data> parameters = new Dictionary<string, Data>();

        [System.Serializable]
        public class Data
        {
            public int id;
            public string code;
            public string name;
            public int value;
        }

        public CustomCharacter customCharacter = new CustomCharacter();
        public Name name = new Name();


        /// <summary>
        /// Always yields exactly two entries, custom_chara then name, each holding the JsonUtility
        /// text of its record; parameters is not included.
        /// </summary>
        public BookEndChapter.BookValue[] ToBookValue()
        {
            var list = new List<BookEndChapter.BookValue>();  

            var c = new BookEndChapter.BookValue();
            c.key = BookValueKey_CustomChara;
            c.value = JsonUtility.ToJson(customCharacter);
            list.Add(c);

            var n = new BookEndChapter.BookValue();
            n.key = BookValueKey_Name;
            n.value = JsonUtility.ToJson(name);
            list.Add(n);

            return list.ToArray();
        }

        /// <summary>
        /// Both records are reset first, so a null array, a missing key or a value that parses to
        /// null leaves a fresh empty record rather than the old one. Null entries and unknown keys
        /// are skipped, and if a key repeats, the last one wins.
        /// </summary>
        public void OverwriteBookValue(BookStartChapter.BookValue[] val)
        {
            customCharacter = new CustomCharacter();
            name = new Name();
            if(val != null)
            {
                foreach(var v in val)
                {
                    if(v == null)
                    {
                        continue;
                    }
                    switch(v.key)
                    {
                        case BookValueKey_CustomChara:
                            var custom = JsonUtility.FromJson<CustomCharacter>(v.value);
                            if(custom != null)
                            {
                                customCharacter = custom;
                            }
                            break;
                        case BookValueKey_Name:
                            // This local shadows the field, which is why the assignment below goes
                            // through this.name.
                            var name = JsonUtility.FromJson<Name>(v.value);
                            if (name != null)
                            {
                                this.name = name;
                            }
                            break;
                    }
                }
            }
 
        }


        /// <summary>
        /// The before serialize.
        /// </summary>
        public void OnBeforeSerialize()
        {
            Utility.DictionaryToList(parameters, out dicKeys, out dicValues);
        }

        /// <summary>
        /// The after deserialize.
        /// </summary>
        public void OnAfterDeserialize()
        {
            parameters = Utility.ListToDictionary(dicKeys, dicValues);

            // ロード後は不要なので削除
            dicKeys.Clear();
            dicValues.Clear();
        }
 
    }
}

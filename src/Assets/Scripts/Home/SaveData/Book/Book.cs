/*
 * Keeps per-book save state: for each book id, a prev-warning flag and a list of chapter versions,
 * stored through the LocalSaveData base in a file under the player's folder. Book holds the
 * id-to-Data dictionary. Unity's serializer cannot store a Dictionary, so Book turns it into the
 * dicKeys/dicValues lists before serializing and rebuilds it after deserializing. Manager wraps
 * its own Book behind static calls. Its setters create missing book and chapter entries in memory,
 * and those changes reach the file only when Save is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Home.SaveData.Book
{
   /// <summary>
   /// 本の状態クラス
   /// </summary>
    [Serializable]
    public class Book : LocalSaveData,ISerializationCallbackReceiver
    {
        /// <summary>
        /// Cached once built, so the player id is read only on the first SavePath access; a later
        /// change of PlayerId keeps the old path.
        /// </summary>
        private string _savePath;
        protected override string TDESKEY { get { return "BOOK_DATA_TDES_KEY_PLACEHOLDER"; } }
        protected override string SavePath
        {
            get
            {
                if (string.IsNullOrEmpty(this._savePath))
                {
                    // One folder per player id under persistentDataPath, giving
                    // <persistentDataPath>/<PlayerId>/<Crypt.MD5.Hash of a fixed string>.
                    this._savePath = Path.Combine(Application.persistentDataPath, Network.Manager.PlayerId.ToString());
                    this._savePath = Path.Combine(this._savePath, Crypt.MD5.Hash("book_data"));
                }

                return this._savePath;
            }
        }

        public Dictionary<int,Data> parameters = new Dictionary<int, Data>();
       
        private static Book _instance;
        /// <summary>
        /// Lazily creates and loads a Book on first access; this object is separate from the Book
        /// held by Manager, though both resolve the same SavePath.
        /// </summary>
        public static Book Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Book();
                    _instance.Load();
                }
                return _instance;
            }
        }
       [Serializable]
        public class Data
        {
            public int id;
            public bool open_prev_warning;
            public Chapter chapter = new Chapter();
        }

        /// <summary>シリアライズ前に呼ばれる処理です 辞書を配列に変換します</summary>
        public void OnBeforeSerialize()
        {
            // Unity's serializer skips Dictionary fields, so the dictionary is flattened into the
            // dicKeys/dicValues lists that are marked SerializeField.
            Json.Utility.DictionaryToList<int, Data>(parameters, out dicKeys, out dicValues);
        }
        /// <summary>Jsonをデシリアライズした直後に呼ばれる処理です 配列を辞書に変換します </summary>
        public void OnAfterDeserialize()
        {
            this.parameters = Json.Utility.ListToDictionary<int, Data>(dicKeys, dicValues);
            // The lists are emptied after the rebuild, leaving the dictionary as the only live
            // copy in memory.
            dicKeys.Clear();
            dicValues.Clear();
        }
        [SerializeField] List<int> dicKeys;
        [SerializeField] List<Data> dicValues;
    }

   /// <summary>
   /// 本が保有しているチャプタークラス
   /// </summary>
    [Serializable]
    public class Chapter
    {
        [UnityEngine.SerializeField]
        List<Data> chapters = new List<Data>();
        [Serializable]
        public class Data
        {
            public int id;
            public int version;
        }
        /// <summary>
        /// データ取得
        /// </summary>
        public Data GetChapter(int id)
        {
            // Linear search by id. A missing chapter is created and appended, so even a lookup
            // grows the list. The returned Data is never null, and its version stays 0 until set.
            Data d = this.chapters.Find(a => { return a.id == id; });
            if (d == null)
            {
                d = new Data();
                d.id = id;
                this.chapters.Add(d);
            }
            return d;
        }
    }

    /// <summary>
    /// 本->チャプター->バージョンのセーブデータ
    /// </summary>
    public class Manager : Singleton<Manager>
    {
        /// <summary>
        /// Its own Book object, not Book.Instance; Load fills it from the save file and Save writes
        /// it back.
        /// </summary>
        Book _data = new Book();
        /// <summary>
        /// セーブデータ読み込み
        /// </summary>
        public static void Load()
        {
            Manager.Instance._data.Load();
        }

        /// <summary>
        /// セーブデータ書き込み
        /// </summary>
        public static void Save()
        {
            Manager.Instance._data.Save();
        }

        /// <summary>
        /// 指定した書籍の「続編を表示」ボタンをクリックしたことがある=true
        /// </summary>
        public static bool GetOpenPrevWarning(int id)
        {
            Book.Data book = null;
            // Unknown ids report false without adding an entry.
            if (Manager.Instance._data.parameters.TryGetValue(id, out book) == true)
            {
                return book.open_prev_warning;
            }
            return false;
        }

        public static void SetOpenPrevWarning(int id, bool open_prev_warning)
        {
            if (!Manager.Instance._data.parameters.ContainsKey(id))
            {
                // Creates the book entry on first set; the change stays in memory until Save.
                Manager.Instance._data.parameters[id] = new Book.Data();
                Manager.Instance._data.parameters[id].id = id;
            }
            Book.Data book = Manager.Instance._data.parameters[id];
            book.open_prev_warning = open_prev_warning;
        }

        public static bool IsMatchVersion(int book_id, int chapter_id, int version)
        {
            Book.Data book = null;
            // An unknown book counts as a match and is not added.
            if (Manager.Instance._data.parameters.TryGetValue(book_id, out book) == false)
            {
                return true;
            }
            // GetChapter adds the chapter if it is absent, so this query can add an entry to a
            // known book.
            Chapter.Data chapter = book.chapter.GetChapter(chapter_id);
            if (chapter == null)
            {
                return true;
            }
            // Version 0 is the default of a never-set chapter and counts as a match: stored 0
            // asked 5 gives true, stored 3 asked 5 gives false, stored 3 asked 3 gives true.
            if (chapter.version == 0)
            {
                return true;
            }
            return chapter.version == version;
        }

        public static void SetChapterVersion(int book_id, int chapter_id, int version)
        {
            if (!Manager.Instance._data.parameters.ContainsKey(book_id))
            {
                Manager.Instance._data.parameters[book_id] = new Book.Data();
                Manager.Instance._data.parameters[book_id].id = book_id;
            }
            Book.Data book = Manager.Instance._data.parameters[book_id];
            // GetChapter creates the chapter when needed, so the version is stored either way.
            book.chapter.GetChapter(chapter_id).version = version;
        }

    }

}

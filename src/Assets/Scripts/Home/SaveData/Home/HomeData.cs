/*
 * Stores home-screen save state: the text time when the quest modal was last opened, and whether
 * the fund settlement link was opened. HomeData persists one Data object through the LocalSaveData
 * base in a file under the player's folder, and can delete that file. Manager holds its own
 * HomeData and exposes static Load, Save, Delete and the getters and setters. The setters change
 * only memory until Save.
 */
using System.IO;

using UnityEngine;

namespace Home.SaveData.Home
{
    /// <summary>
    /// ホームのデータクラス
    /// </summary>
    [System.Serializable]
    public class HomeData :LocalSaveData,ISerializationCallbackReceiver
    {
        private string _savePath;
        /// <summary>
        /// Tdes暗号化キー
        /// </summary>
        protected override string TDESKEY
        {
            get { return "HOME_DATA_TDES_KEY_PLACEHOLDER"; }
        }
        /// <summary>
        /// パス
        /// </summary>
        protected override string SavePath
        {
            get
            {
                // Rebuilt on every access, so the path follows the current PlayerId. It uses the
                // same folder scheme as the book data, with a different hashed file name.
                this._savePath = Path.Combine(Application.persistentDataPath, Network.Manager.PlayerId.ToString());
                this._savePath = Path.Combine(this._savePath, Crypt.MD5.Hash("home_data"));
                return this._savePath;
            }
        }

        public Data parameter = new Data();
      
        private static HomeData _instance;
        /// <summary>
        /// Lazily created and loaded; this object is distinct from the HomeData inside Manager.
        /// </summary>
        public static HomeData Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HomeData();
                    _instance.Load();
                }
                return _instance;
            }
        }
        public void Delete()
        {
            // parameter resets to defaults only when the file exists; with no file, the in-memory
            // values stay as they are.
            if (File.Exists(this.SavePath))
            {
                this.parameter = new Data();
                File.Delete(this.SavePath);
            }
        }

        public void OnBeforeSerialize()
        {
          
        }

        public void OnAfterDeserialize()
        {
      
        }

        [System.Serializable]
        public class Data
        {
            /// <summary>
            /// クエストモーダルを最後に開いた時刻
            /// </summary>
            public string OpenQuestModalLastTime;
            /// <summary>
            /// ファンド決済用リンクを開いたかどうか
            /// </summary>
            public bool IsFundSettlementUrlOpen;
        
            public Data()
            {
                // Defaults seen before a load or after Delete: empty time text and link not
                // opened.
                OpenQuestModalLastTime = string.Empty;
                IsFundSettlementUrlOpen = false;
            }
        }
    }
    /// <summary>
    /// ホーム画面セーブデータを管理
    /// </summary>
    public class Manager : Singleton<Manager>
    {
        /// <summary>
        /// Its own HomeData, separate from HomeData.Instance.
        /// </summary>
        HomeData _data = new HomeData();
        public static void Load()
        {
            Singleton<Manager>.Instance._data.Load();
        }
        public static void Save()
        {
            Singleton<Manager>.Instance._data.Save();
        }

        public static void Delete()
        {
            Singleton<Manager>.Instance._data.Delete();
        }

        /// <summary>
        /// クエストモーダルが最後に開かれた時刻を取得
        /// </summary>
        public static string GetOpenQuestModalLastTime()
        {
            return Singleton<Manager>.Instance._data.parameter.OpenQuestModalLastTime;
        }

        /// <summary>
        /// クエストモーダルが最後に開かれた時刻を入れる
        /// </summary>
        public static void SetOpenQuestModalLastTime(string time)
        {
            // Stored exactly as given; the time text gets no format check here.
            Singleton<Manager>.Instance._data.parameter.OpenQuestModalLastTime = time;
        }

        /// <summary>
        /// ファンド決済用リンクを開いたことがある=true
        /// </summary>
        public static bool GetFundSettleUrlOpen()
        {
            return Singleton<Manager>.Instance._data.parameter.IsFundSettlementUrlOpen;
        }

        /// <summary>
        /// ファンド決済用リンクを開いた
        /// </summary>
        public static void SetFundSettleUrlOpen()
        {
            // Only ever sets true; within this class, only Delete clears it, by replacing
            // parameter.
            Singleton<Manager>.Instance._data.parameter.IsFundSettlementUrlOpen = true;
        }
    }
}

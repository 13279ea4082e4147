using System;
using System.Collections.Generic;
using UnityEngine;

namespace Network.Api
{
    /// <summary>
    /// サーバーステータス取得
    /// </summary>
    public class SystemGetServerStatus : Base
    {
        /// <summary> Single only</summary>
        public SystemGetServerStatus()
        {
        }
        /// <summary> POST Properties. </summary>
        public PostData post_data = new PostData();

        /// <summary> RESPONSE Properties. </summary>
        public ResponseData response_data = new ResponseData();

        /// <summary> POST Data. </summary>
        [Serializable]
        public class PostData : PostBase
        {

        }
        /// <summary> RESPONSE Data. </summary>
        [Serializable]
        public class ResponseData : ResponseBase
        {
            /// <summary>
            /// Read by SystemConfigs.Setup as id/value pairs.
            /// </summary>
            public Status status = new Status();
        }

        [Serializable]
        public class Status
        {
            public List[] list;
        }
        [Serializable]
        public class List
        {
            public int id;
            public int value;
        }

        /// <summary>
        /// 設定のセットアップのスキップをするか
        /// </summary>
        public bool IsIgnoreSetup { get; set; }

        /// <summary>
        /// レスポンス後処理.
        /// </summary>
        public override void OnFinish(Error error, long responseCode)
        {
            // IsIgnoreSetup lets a caller check the status without re-applying configs or the
            // server time. base.OnFinish still runs either way.
            if (error == Error.None && !IsIgnoreSetup && response_data != null)
            {
                // Configs are applied before the server time, and both only on success.
                SystemConfigs.Setup(response_data);
                // server_time comes from the base response and may be absent. In that case the
                // recovery timer keeps its previous server time.
                if (response_data.server_time != null)
                {
                    //サーバー時間設定
                    Home.KeyRecoveryManager.SetServerTimeParameter(response_data.server_time);
                }

            }
            base.OnFinish(error, responseCode);
        }

        /// <summary> API Path. </summary>
        public override string ApiPath { get { return "system/getServerStatus"; } }

        /// <summary>  Post ｸﾗｽﾌﾟﾛﾊﾟﾃｨ</summary>
        public override PostBase Post { get { return post_data; } }

        /// <summary>  Response ｸﾗｽﾌﾟﾛﾊﾟﾃｨ</summary>
        public override ResponseBase Response { get { return response_data; } }

        /// <summary>
        /// JSON変換
        /// </summary>
        public override string PostToJson()
        {
            return JsonUtility.ToJson(post_data);
        }

        /// <summary>
        /// Json を PostData にキャストする
        /// </summary>
        public override void PostFromJson(string json)
        {
            post_data = JsonUtility.FromJson<PostData>(json);
        }

        /// <summary>
        /// Json を ResponseData にキャストする
        /// </summary>
        public override void ResponseFromJson(string json)
        {
            response_data = JsonUtility.FromJson<ResponseData>(json);
        }
    }
}

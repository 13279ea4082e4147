/*
 * Calls shop/pointTrade with an empty request and, on success, applies the returned diamond, key
 * and no-ad counts to their parameter holders before calling the base OnFinish. The point block in
 * the reply is parsed but not applied in OnFinish.
 */
using System;
using UnityEngine;

namespace Network.Api {
    public class ShopPointTrade : Base {
        public PostData post_data = new PostData();

        public ResponseData response_data = new ResponseData();

        /// <summary>
        /// Counts are applied only when error is Error.None, and base.OnFinish runs afterwards in
        /// every case.
        /// </summary>
        public override void OnFinish(Error error, long responseCode) {
            if (error == Error.None) {
                var list = (this.response_data.item != null) ? this.response_data.item.list : null;

                // The nested List class, not the generic collection. The empty fallback makes the
                // loop a no-op when item or list is missing, and null entries are skipped.
                foreach (var item in list ?? new List[0]) {
                    if (item == null) { continue; }
                    switch (item.id) {
                    case (int)ItemId.Diamond:
                        DiaParam.SetDiaParameters(item.free_count, item.paid_count);
                        break;

                    case (int)ItemId.Key:
                        KeyParam.SetKeyParameters(item.free_count, item.paid_count);
                        break;

                    case (int)ItemId.NoAd:
                        // No-ad gets the total of free and paid counts.
                        NoADParam.SetNoAD(item.free_count + item.paid_count);
                        break;

                    case (int)ItemId.KeyRecoveryCount:
                        //こちらは参照のみ
                        break;

                    default:
                        //存在しない可能性がある
                        //うまくいけば例外処理不要
                        break;
                    }
                }
            }

            base.OnFinish(error, responseCode);
        }

        public override string ApiPath { get { return "shop/pointTrade"; } }

        public override PostBase Post { get { return this.post_data; } }

        public override ResponseBase Response { get { return this.response_data; } }

        public override string PostToJson() {
            return JsonUtility.ToJson(this.post_data);
        }

        public override void PostFromJson(string json) {
            this.post_data = JsonUtility.FromJson<PostData>(json);
        }

        public override void ResponseFromJson(string json) {
            this.response_data = JsonUtility.FromJson<ResponseData>(json);
        }

        #region REQUEST

        /// <summary>
        /// Adds no fields, so the body holds only what PostBase serializes.
        /// </summary>
        [Serializable]
        public class PostData : PostBase { }

        #endregion

        #region RESPONSE

        [Serializable]
        public class ResponseData : ResponseBase {
            public Item item = new Item();
            public Point point = new Point();
        }

        [Serializable]
        public class Item {
            public List[] list;
        }

        [Serializable]
        public class List {
            public int id;
            public int paid_count;
            public int free_count;
        }

        /// <summary>
        /// Holds only point_count, the point balance field in the reply.
        /// </summary>
        [Serializable]
        public class Point {
            public int point_count;
        }
        #endregion
    }
}

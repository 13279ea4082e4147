/*
 * Loads the shop catalogue from shop/getList and, on success, refreshes the item counts and free
 * point data shown by the client. OnFinish sends the diamond, key and no-ad counts to their
 * parameter holders and the point block to FreePointParam, then calls the base OnFinish. The Shop
 * part of the reply is not read here; ShopItem.GetTotalItemCount totals how many keys or diamonds
 * an item grants.
 */
using System;
using UnityEngine;

namespace Network.Api
{
    public class ShopGetList : Base
    {
        public PostData post_data = new PostData();

        public ResponseData response_data = new ResponseData();

        /// <summary>
        /// Updates happen only when error is Error.None; base.OnFinish is called either way.
        /// </summary>
        public override void OnFinish(Error error, long responseCode)
        {
            if (error == Error.None)
            {
                if (this.response_data.item != null &&
                        this.response_data.item.list != null)
                {
                    foreach (var item in this.response_data.item.list)
                    {
                        // Unlike the other shop calls, this loop has no null check on each entry.
                        switch (item.id)
                        {
                            case (int)ItemId.Diamond:
                                DiaParam.SetDiaParameters(item.free_count, item.paid_count);
                                break;

                            case (int)ItemId.Key:
                                KeyParam.SetKeyParameters(item.free_count, item.paid_count);
                                break;

                            case (int)ItemId.NoAd:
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

                // The whole Point object is handed over, with point_count, cost_point and
                // gain_count, whenever it is present.
                if (this.response_data.point != null)
                {
                    FreePointParam.SetFreePointParameter(this.response_data.point);
                }
            }
            base.OnFinish(error, responseCode);
        }

        public override string ApiPath { get { return "shop/getList"; } }

        public override PostBase Post { get { return this.post_data; } }

        public override ResponseBase Response { get { return this.response_data; } }

        public override string PostToJson()
        {
            return JsonUtility.ToJson(this.post_data);
        }

        public override void PostFromJson(string json)
        {
            this.post_data = JsonUtility.FromJson<PostData>(json);
        }

        public override void ResponseFromJson(string json)
        {
            this.response_data = JsonUtility.FromJson<ResponseData>(json);
        }

        #region REQUEST

        [Serializable]
        public class ShopItem
        {
            public int id;

            /// <summary> asc_order </summary>
            public int asc_order;

            public string product_id;
            public int price;
            public Cost[] cost;
            public GetItem[] get_item;
            public string image;
            //ShopBuyには使用されない
            public int is_display;

            /// <summary>
            /// The parameter is written as Network.ShopType because the nested ShopType class would
            /// otherwise hide that type. A Key shop counts key grants, and any other type counts
            /// diamond grants. For example, get_item {Key,5}, {Key,1}, {Diamond,3} with Key gives
            /// 6.
            /// </summary>
            public int GetTotalItemCount(Network.ShopType type)
            {
                if (this.get_item == null) { return 0; }

                // Diamond is the default, so only ShopType.Key switches the counted id.
                var keyDiaId = ItemId.Diamond;
                if (type == Network.ShopType.Key)
                {
                    keyDiaId = ItemId.Key;
                }

                var count = 0;
                foreach (var getItem in this.get_item)
                {
                    // Null entries in get_item are skipped, and a null get_item array returns 0
                    // before the loop.
                    if (getItem == null) { continue; }
                    if (getItem.id == (int)keyDiaId)
                    {
                        count += getItem.count;
                    }
                }

                return count;
            }
        }

        [Serializable]
        public class PostData : PostBase { }

        #endregion

        #region RESPONSE

        [Serializable]
        public class ResponseData : ResponseBase
        {
            /// <summary>
            /// The catalogue: shop types, each with its items, plus banners.
            /// </summary>
            public Shop shop = new Shop();
            public Item item = new Item();
            public Point point = new Point();
        }

        [Serializable]
        public class Shop
        {
            public ShopType[] shop_type;
            public Banner[] banner;
        }

        /// <summary>
        /// A response class, distinct from the Network.ShopType that GetTotalItemCount takes.
        /// </summary>
        [Serializable]
        public class ShopType
        {
            public int id;
            public ShopItem[] shop_item;
        }

        [Serializable]
        public class Cost
        {
            public int item_id;
            public int count;
        }

        [Serializable]
        public class GetItem
        {
            public int id;
            public int count;
        }

        [Serializable]
        public class Banner
        {
            public int id;
            public int type;

            /// <summary> asc_order </summary>
            public int asc_order;

            public string image;
        }

        [Serializable]
        public class Item
        {
            public List[] list;
        }

        [Serializable]
        public class List
        {
            public int id;
            public int paid_count;
            public int free_count;
        }

        /// <summary>
        /// Passed whole to FreePointParam.SetFreePointParameter in OnFinish.
        /// </summary>
        [Serializable]
        public class Point
        {
            public int point_count;
            public int cost_point;
            public int gain_count;
        }
        #endregion
    }
}

/*
 * Fetches the current quest list and the player's item counts from info/getNoticeQuest and pushes
 * them into shared client state. On a successful call, OnFinish copies the quests into the home
 * data cache, first converting each one into the home data's own Quest type through a JSON round
 * trip. It then sends the diamond, key and no-ad counts to their parameter holders. The base
 * OnFinish runs last whatever the outcome.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Network.Api
{
    public class InfoGetNoticeQuest : Base
    {
        public PostData post_data = new PostData();

        public ResponseData response_data = new ResponseData();


        /// <summary>
        /// State is changed only when error is Error.None; on any other error nothing is stored,
        /// but base.OnFinish is still called.
        /// </summary>
        public override void OnFinish(Error error, long responseCode)
        {
            if (error == Error.None)
            {
                if (this.response_data != null)
                {
                    if (InGamePollingManager.HomeDataChache != null)
                    {
                        // The cached quest list is replaced, not merged. A null quest array in the
                        // reply sets the cache to null, and an empty one sets it to an empty
                        // array.
                        InGamePollingManager.HomeDataChache.quest = this.ConvertTo(this.response_data.quest);
                    }

                    if (this.response_data.item != null &&
                        this.response_data.item.list != null)
                    {
                        foreach (var item in this.response_data.item.list)
                        {
                            // Null entries in the list are skipped so that one bad element does
                            // not stop the other counts from being applied.
                            if (item == null) { continue; }
                            switch (item.id)
                            {
                                case (int)ItemId.Diamond:
                                    // Free and paid counts are passed separately to the diamond
                                    // holder.
                                    DiaParam.SetDiaParameters(item.free_count, item.paid_count);
                                    break;

                                case (int)ItemId.Key:
                                    KeyParam.SetKeyParameters(item.free_count, item.paid_count);
                                    break;

                                case (int)ItemId.NoAd:
                                    // No-ad is stored as a single total. For example, free 1 and
                                    // paid 0 pass 1.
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
                }
            }

            base.OnFinish(error, responseCode);
        }

        //引数の InfoGetNoticeQuest.Quest[]を変換してInfoGetHomeDataHome.Quest[]を返す
        private InfoGetHomeData.Quest[] ConvertTo(InfoGetNoticeQuest.Quest[] quests)
        {
            // Null stays null, and empty becomes a new empty array; otherwise each element is
            // converted in order, keeping indexes aligned.
            if (quests == null)
            {
                return null;
            }
            if (quests.Length <= 0)
            {
                return Enumerable.Empty<InfoGetHomeData.Quest>().ToArray();
            }

            var result = new InfoGetHomeData.Quest[quests.Length];
            for (int i = 0; i < quests.Length; i++)
            {
                result[i] = this.ConvertTo(quests[i]);
            }
            return result;
        }

        //InfoGetNoticeQuest.Questを変換してInfoGetHomeDataHome.Questを返す
        private InfoGetHomeData.Quest ConvertTo(InfoGetNoticeQuest.Quest quest)
        {
            // The conversion serializes the source and parses it as the target type, so fields
            // carry over by matching JSON names. A field the target lacks is dropped, and one the
            // source lacks keeps the target's default. Close is a property, so JsonUtility skips
            // it, and only the close string travels.
            string json = JsonUtility.ToJson(quest);
            return JsonUtility.FromJson<InfoGetHomeData.Quest>(json);
        }

        //InfoGetNoticeQuest.Target[]を変換してInfoGetHomeDataHome.Target[]を返す
        private InfoGetHomeData.Target[] ConvertTo(InfoGetNoticeQuest.Target[] targets)
        {
            // Same null, empty and element-wise rules as the quest array conversion, applied to
            // targets.
            if (targets == null)
            {
                return null;
            }
            if (targets.Length <= 0)
            {
                return Enumerable.Empty<InfoGetHomeData.Target>().ToArray();
            }

            var result = new InfoGetHomeData.Target[targets.Length];
            for (int i = 0; i < targets.Length; i++)
            {
                result[i] = this.ConvertTo(targets[i]);
            }
            return result;
        }

        //InfoGetNoticeQuest.Targetを変換してInfoGetHomeDataHome.Targetを返す
        private InfoGetHomeData.Target ConvertTo(InfoGetNoticeQuest.Target target)
        {
            string json = JsonUtility.ToJson(target);
            return JsonUtility.FromJson<InfoGetHomeData.Target>(json);
        }

        //InfoGetNoticeQuest.Item[]を変換してInfoGetHomeDataHome.Item[]を返す
        private InfoGetHomeData.Item[] ConvertTo(InfoGetNoticeQuest.QuestItem[] items)
        {
            // Same rules again for quest items, which are converted into the home data's Item
            // type.
            if (items == null)
            {
                return null;
            }
            if (items.Length <= 0)
            {
                return Enumerable.Empty<InfoGetHomeData.Item>().ToArray();
            }

            var result = new InfoGetHomeData.Item[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                result[i] = this.ConvertTo(items[i]);
            }
            return result;
        }

        //InfoGetNoticeQuest.Itemを変換してInfoGetHomeDataHome.Itemを返す
        private InfoGetHomeData.Item ConvertTo(InfoGetNoticeQuest.QuestItem item)
        {
            string json = JsonUtility.ToJson(item);
            return JsonUtility.FromJson<InfoGetHomeData.Item>(json);
        }

        public override string ApiPath { get { return "info/getNoticeQuest"; } }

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
        public class PostData : PostBase { }

        #endregion

        #region RESPONSE

        [Serializable]
        public class ResponseData : ResponseBase
        {
            public ClearQuest[] clear_quest;
            public Quest[] quest;
            /// <summary>
            /// The list inside holds one count entry per item id; OnFinish reads it to update the
            /// diamond, key and no-ad holders.
            /// </summary>
            public ResponseDataItem item = new ResponseDataItem();
        }

        [Serializable]
        public class ClearQuest
        {
            public int id;
            public string text;
            public int max_value;
            public int type;
            public Target[] target;
            public ClearQuestItem[] item;
        }

        [Serializable]
        public class Target
        {
            public int target_id;
        }

        [Serializable]
        public class ClearQuestItem
        {
            public int item_id;
            public int count;
        }

        [Serializable]
        public class Quest
        {
            public int id;
            public int asc_order;
            public string text;
            public string close;
            public int max_value;
            public int value;
            public int type;
            public Target[] target;
            public QuestItem[] item;
            /// <summary>
            /// Setting Close rewrites the close string, so close stays the one stored value, and
            /// every read parses it again through StrToDateTime.
            /// </summary>
            public System.DateTime Close
            {
                get
                {
                    return StrToDateTime(this.close);
                }
                set
                {
                    this.close = DateTimeToStr(value);
                }
            }
        }

        [Serializable]
        public class QuestItem
        {
            public int item_id;
            public int count;
        }

        [Serializable]
        public class ResponseDataItem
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
        #endregion
    }
}
